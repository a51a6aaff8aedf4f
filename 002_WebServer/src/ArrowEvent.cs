/*
 * Drives one projectile (an arrow, bullet or bomb, or a monster's missile) from launch to removal.
 * InitData must run first: it sets speed, range, the pitch-down schedule and private material
 * copies from the owner's weapon or monster data. Each FixedUpdate moves the projectile, fades it
 * past its attack range, tests for hits and obstacles along the segment flown since the last tick,
 * and routes a hit to the network or AI layer. DeleteArrow is the single exit point: m_Life makes
 * it run once, and it spawns the hit effect and sound.
 */
using System;
using UnityEngine;

public class ArrowEvent : MonoBehaviour {
	/// <summary>
	/// Renderers whose materials are cloned in InitData so that the alpha fade touches only this
	/// projectile.
	/// </summary>
	public Renderer[] m_Raner;
	private Transform m_Trans;
	private Vector3 m_MoveAngle;
	private float m_Speed;
	private float m_LifeTime;
	/// <summary>
	/// Extra downward pitch per second for shots aimed upward; zero for level or downward shots.
	/// </summary>
	private float m_fShotAngle;
	private Player m_Owner;
	private ushort m_KEY;
	private ushort m_TarMob;
	private Vector3 m_HitPos;
	private int m_Damage;
	private Rigidbody m_Rigibody;
	private float m_FindTargetTime;
	private bool m_Life;
	private Vector3 m_Startpos;
	private Vector3 m_Startangle;
	private int m_AttackWeapone;
	private float m_AttackRange;
	/// <summary>
	/// Set once a hit has been dispatched, so later ticks skip hit testing.
	/// </summary>
	private bool m_Attack;
	private string m_HitSound;
	private bool m_bGuided;
	private Transform m_TransTarget;
    /// <summary>
    /// Offset added to the guided target's position to choose the aim point.
    /// </summary>
    private Vector3 m_TransTargetPos = Vector3.zero;
	private Material[] m_Material;
	/// <summary>
	/// Seconds of straight flight before FixedUpdate starts pitching the projectile down.
	/// </summary>
	private float m_AttackLineTime;
	/// <summary>
	/// End of the previous tick's movement; each tick tests the segment from here to the new
	/// position.
	/// </summary>
	private Vector3 m_OldPos;

	/// <summary>
	/// Resets every per-shot field, so a pooled instance can be reused. Needs a non-null unit.
	/// </summary>
	public void InitData(Player unit, ushort key, Vector3 pos, Vector3 angle, ushort tarmob, Vector3 tarpos, int damage, string hitsound) {
		if (this.m_Trans == null) {
			this.m_Trans = base.transform;
		}
		this.m_Owner = unit;
		this.m_KEY = key;
		this.m_Startpos = pos;
		this.m_Trans.localPosition = pos;
		this.m_OldPos = pos;
		this.m_Startangle = angle;
		this.m_MoveAngle = angle;
		this.m_Trans.localEulerAngles = angle;
		this.m_HitSound = hitsound;
		this.m_AttackLineTime = 1f;
		this.m_TransTargetPos = Vector3.zero;
		this.m_bGuided = false;
		this.m_TransTarget = null;
		// Player-owned shots take speed and range from the weapon in slot 1, with the HideOffset
		// value choosing the projectile kind. Unlisted values fall back to arrow values.
		if (this.m_Owner.m_IsUser) {
			STRUCT_EQUIPITEM attackWeaponeData = this.m_Owner.GetAttackWeaponeData(1);
			if (attackWeaponeData.HideOffset == 2) {
				this.m_Speed = FN.ARROW_SPEED;
				this.m_LifeTime = FN.ARROW_LIFE_TIME;
			} else if (attackWeaponeData.HideOffset == 3) {
				this.m_Speed = FN.BULLET_SPEED;
				this.m_LifeTime = FN.BULLET_LIFE_TIME;
			} else if (attackWeaponeData.HideOffset == 4) {
				this.m_Speed = FN.BOMB_SPEED;
				this.m_LifeTime = FN.BOMB_LIFE_TIME;
			} else {
				this.m_Speed = FN.ARROW_SPEED;
				this.m_LifeTime = FN.ARROW_LIFE_TIME;
			}
			this.m_AttackWeapone = this.m_Owner.GetAttackWeaponeIdx(1);
			this.m_AttackRange = (float)attackWeaponeData.AtkRange;
			// The straight-flight time is the range divided by the speed, plus 0.1 s. For example,
			// range 20 at speed 40 gives 0.6 s. Other user owners keep the 1 s default.
			if (FN.MAX_USER <= (int)unit.m_Mob) {
				this.m_AttackLineTime = this.m_AttackRange / this.m_Speed + 0.1f;
			}
		} else {
			this.m_AttackRange = 100f;
			this.m_Speed = FN.ARROW_SPEED;
			this.m_LifeTime = FN.ARROW_LIFE_TIME;
			this.m_AttackWeapone = 0;
			// Guided monster shots home on the transform of the mob found for tarmob. Moving
			// monsters are aimed at their origin; other targets are aimed at half their head
			// offset.
			if (unit.m_stMonsterData.AttackType == ATTACK_TYPE.eGuided) {
				Player player = GameManager.Inst().FindMob(tarmob);
				if (player != null) {
					this.m_bGuided = true;
					this.m_TransTarget = player.m_Trans;
					if (!player.m_IsUser && (double)player.m_stMonsterData.Move_Type != 0.0) {
                        m_TransTargetPos = Vector3.zero;
					} else {
                        m_TransTargetPos = player.m_AddHeadPos * 0.5f;
					}
				}
			}
			this.m_AttackLineTime = (float)unit.m_stMonsterData.Atk_Range / this.m_Speed + 0.1f;
		}
		// m_LifeTime is the elapsed-time counter advanced by FixedUpdate, so it starts from zero
		// here.
		this.m_LifeTime = 0f;
		this.m_fShotAngle = angle.x;
		// Euler x above 270 means the nose points upward. For example, 330 becomes 360 − 330 = 30,
		// which is halved to 15 degrees of extra drop per second.
		if ((double)this.m_fShotAngle > 270.0) {
			this.m_fShotAngle = 360f - this.m_fShotAngle;
			this.m_fShotAngle *= 0.5f;
		} else {
			this.m_fShotAngle = 0f;
		}
		this.m_TarMob = tarmob;
		this.m_HitPos = tarpos;
		this.m_Damage = damage;
		if ((int)tarmob == 0 || this.m_bGuided) {
			this.m_FindTargetTime = 1f;
		} else {
			this.m_FindTargetTime = 0f;
		}
		this.m_Attack = false;
		this.m_Life = true;
		// new Material copies the renderer's current material, so changing the colour later does
		// not alter the shared asset.
		if (this.m_Raner != null && this.m_Raner.Length > 0) {
			this.m_Material = new Material[this.m_Raner.Length];
			for (int i = 0; i < this.m_Raner.Length; i++) {
				Material material = new Material(this.m_Raner[i].material);
				this.m_Material[i] = material;
				this.m_Raner[i].material = material;
			}
		} else {
			this.m_Material = null;
		}
	}

	public void SetTarget(ushort tarmob, Vector3 tarpos, int damage) {
		this.m_TarMob = tarmob;
		this.m_HitPos = tarpos;
		this.m_Damage = damage;
	}

	/// <summary>
	/// Simulates up to 1 s of flight in 50 steps of 0.02 s on the real transform. It checks box
	/// colliders at each step, then restores the original position and rotation, so the live arrow
	/// does not move. Returns true on the first player found. Only the local player's own shot
	/// sends an attack message.
	/// </summary>
	private bool FindTarget() {
		Vector3 startPos = this.m_Trans.localPosition;
		Vector3 startAngles = this.m_Trans.localEulerAngles;
		Transform trans = this.m_Trans;
		float step = 0.02f;
		float time = 1f;
		bool result = false;
		int stepCount = (int)(time / step);
		int i = 0;
		while (i < stepCount) {
			Vector3 forward = trans.TransformDirection(Vector3.forward);
			trans.localPosition += forward * (step * this.m_Speed);
			Vector3 localEulerAngles = trans.localEulerAngles;
			// The same 8 degrees per second of drop that FixedUpdate applies after the
			// straight-flight phase.
			localEulerAngles.x += step * 8f;
			time += step;
			// step never changes inside the loop, so this test is always true here; m_fShotAngle
			// alone decides the extra drop.
			if (this.m_fShotAngle != 0f && step < 3f) {
				localEulerAngles.x += step * this.m_fShotAngle;
			}
			trans.localEulerAngles = localEulerAngles;
			Player player = GameManager.Inst().FindBoxCollderUser(trans.localPosition, this.m_Owner);
			if (player != null) {
				result = true;
				this.m_TarMob = player.m_Mob;
				this.m_HitPos = trans.localPosition;
				if (this.m_Owner.m_Mob == GD.m_MyMob) {
					ushort critical = 0;
					ushort damage = FN.GetDamage(GD.m_MyPlayer.m_ScoreCritical, GD.m_MyPlayer.m_ScoreAtk, player.m_ScoreDefense, ref critical);
					NetMSGManager.MSG_Attack(GD.m_MyMob, 0, this.m_KEY, this.m_TarMob, damage, critical, startPos, 0, this.m_HitPos, this.m_AttackWeapone, startAngles.x, startAngles.y);
					break;
				}
				break;
			} else {
				i++;
				continue;
			}
		}
		this.m_Trans.localPosition = startPos;
		this.m_Trans.localEulerAngles = startAngles;
		return result;
	}

	/// <summary>
	/// Unity runs Awake before OnEnable, so m_Trans is already set here.
	/// </summary>
	private void OnEnable() {
		this.m_LifeTime = 0f;
		this.m_Trans.localEulerAngles = Vector3.zero;
		this.m_Trans.localPosition = Vector3.zero;
	}

	private void Awake() {
		this.m_Trans = base.transform;
		this.m_Rigibody = base.GetComponent<Rigidbody>();
		BoxCollider component = base.GetComponent<BoxCollider>();
		if (component != null) {
			// As a trigger, the collider reports overlaps without pushing bodies, so the arrow's
			// path is set by this script alone.
			component.isTrigger = true;
		}
	}

	private void FixedUpdate() {
		this.m_LifeTime += Time.fixedDeltaTime;
		// The expiry test uses the fixed arrow lifetime for every projectile kind.
		if (this.m_LifeTime >= FN.ARROW_LIFE_TIME) {
			FN.DestroyObject(base.gameObject, false);
			if (this.m_Owner != null) {
				this.m_Owner.RemoveArrowEvnet(this.m_KEY, Vector3.zero);
			}
			return;
		}
		bool reached = false;
		if (this.m_bGuided) {
			if (this.m_TransTarget == null) {
				this.DeleteArrow(Vector3.zero, false);
				return;
			}
			float moveStep = Time.fixedDeltaTime * this.m_Speed;
			Vector3 targetPos = this.m_TransTarget.localPosition + this.m_TransTargetPos;
			float targetDistance = Vector3.Distance(targetPos, this.m_Trans.localPosition);
			// When this tick's travel would reach or pass the target, the projectile snaps onto
			// it, and reached lets the end of the method remove it if nothing was hit.
			if (moveStep >= targetDistance) {
				this.m_Trans.localPosition = targetPos;
				reached = true;
			} else {
				// Re-aims each tick. Y is negated to suit the transform's convention, and the shot
				// angle is recomputed with the same rule as InitData.
				Vector3 viewMissileAngle360 = FN.GetViewMissileAngle360(targetPos, this.m_Trans.localPosition);
				Vector3 eulers = new Vector3(viewMissileAngle360.x, -viewMissileAngle360.y, 0f);
				this.m_fShotAngle = eulers.x;
				if ((double)this.m_fShotAngle > 270.0) {
					this.m_fShotAngle = 360f - this.m_fShotAngle;
					this.m_fShotAngle *= 0.5f;
				} else {
					this.m_fShotAngle = 0f;
				}
				this.m_Startangle = eulers;
				this.m_MoveAngle = eulers;
				this.m_Trans.localEulerAngles = eulers;
				Vector3 forward = this.m_Trans.TransformDirection(Vector3.forward);
				this.m_Trans.localPosition += forward * (Time.fixedDeltaTime * this.m_Speed);
			}
		} else {
			Vector3 forward = this.m_Trans.TransformDirection(Vector3.forward);
			this.m_Trans.localPosition += forward * (Time.fixedDeltaTime * this.m_Speed);
		}
		Vector3 oldPos = this.m_OldPos;
		this.m_OldPos = this.m_Trans.localPosition;
		// A non-zero result is taken as the point where an obstacle blocks the segment. From here
		// on, the hit tests use the segment only up to that point.
		Vector3 blockPos = FN.ObstaclesBlockCehckArrowPoint(oldPos, this.m_Trans.localPosition);
		Vector3 newPos = Vector3.zero;
		if (blockPos != Vector3.zero) {
			newPos = blockPos;
		} else {
			newPos = this.m_Trans.localPosition;
		}
		if (this.m_Attack) {
			return;
		}
		if (this.m_Owner == null) {
			this.DeleteArrow(Vector3.zero, false);
			return;
		}
		float flown = Vector3.Distance(this.m_Startpos, newPos);
		ushort fade = 0;
		// Fade grows with the distance flown beyond range, capped at 100. For example, 5 units
		// over range with a factor of 8 gives 40, which sets alpha to 0.6. At 100 the projectile
		// is removed.
		if (flown > this.m_AttackRange) {
			flown -= this.m_AttackRange;
			fade = (ushort)(flown * FN.ATTACK_RANGE_DECREASE);
			if (fade > 100) {
				fade = 100;
			}
			float alpha = 1f - (float)fade / 100f;
			Color color = new Color(1f, 1f, 1f, alpha);
			if (this.m_Material != null) {
				for (int i = 0; i < this.m_Material.Length; i++) {
					this.m_Material[i].color = color;
				}
			}
		}
		if (fade == 100) {
			this.DeleteArrow(Vector3.zero, false);
			return;
		}
		float stepLength = Vector3.Distance(oldPos, newPos);
		bool hit = false;
		// Short steps and guided shots test a single point. Longer steps are sampled so that a
		// fast projectile cannot pass through a target between ticks.
		if ((double)stepLength < 0.25 || this.m_bGuided) {
			Player player = GameManager.Inst().FindCircleCollderUser(newPos, this.m_Owner);
			if (player != null) {
				this.m_TarMob = player.m_Mob;
				this.m_HitPos = newPos;
				Vector3 localEulerAngles = this.m_Trans.localEulerAngles;
				// Mob numbers below MAX_USER are players. Only the local player's client computes
				// damage and sends it. Monsters with a damage radius hit everyone in range. Other
				// monsters send a single attack with damage 1.
				if ((int)this.m_Owner.m_Mob < FN.MAX_USER) {
					if (this.m_Owner.m_Mob == GD.m_MyMob) {
						ushort critical = 0;
						ushort damage = FN.GetDamage(GD.m_MyPlayer.m_ScoreCritical, GD.m_MyPlayer.m_ScoreAtk, player.m_ScoreDefense, ref critical);
						NetMSGManager.MSG_Attack(GD.m_MyMob, fade, this.m_KEY, this.m_TarMob, damage, critical, newPos, 0, this.m_HitPos, this.m_AttackWeapone, localEulerAngles.x, localEulerAngles.y);
					}
				} else if (!this.m_Owner.m_IsUser && (double)this.m_Owner.m_stMonsterData.Dmg_Range != 0.0) {
					Player[] targets = GameManager.Inst().FindDistanceUser(null, this.m_HitPos, this.m_Owner, this.m_Owner.m_stMonsterData.Dmg_Range);
					AIManager.Inst().MSG_AttackList(this.m_Owner.m_Mob, this.m_KEY, targets, this.m_AttackWeapone, this.m_HitPos, 0);
				} else {
					AIManager.Inst().MSG_Attack(this.m_Owner.m_Mob, 0, this.m_KEY, this.m_TarMob, 1, this.m_AttackWeapone, newPos, 0, this.m_HitPos, localEulerAngles.x, localEulerAngles.y);
				}
				// The hit flag is set before DeleteArrow. Any later DeleteArrow calls in this tick
				// return early because m_Life is already false.
				this.m_Attack = true;
				this.DeleteArrow(newPos, true);
				hit = true;
			}
		} else {
			float sampleStep = 0.5f;
			// Samples are taken every 0.5 units, and the bound overshoots by one step so the
			// endpoint is covered. With a length of 1.2, t runs 0, 0.42, 0.83, 1.25. Vector3.Lerp
			// clamps the last value to newPos.
			for (float along = 0f; along < stepLength + sampleStep; along += sampleStep) {
				float t = along / stepLength;
				Vector3 samplePos = Vector3.Lerp(oldPos, newPos, t);
				Player player = GameManager.Inst().FindCircleCollderUser(samplePos, this.m_Owner);
				if (player != null) {
					this.m_TarMob = player.m_Mob;
					this.m_HitPos = samplePos;
					Vector3 localEulerAngles = this.m_Trans.localEulerAngles;
					if ((int)this.m_Owner.m_Mob < FN.MAX_USER) {
						if (this.m_Owner.m_Mob == GD.m_MyMob) {
							ushort critical = 0;
							ushort damage = FN.GetDamage(GD.m_MyPlayer.m_ScoreCritical, GD.m_MyPlayer.m_ScoreAtk, player.m_ScoreDefense, ref critical);
							NetMSGManager.MSG_Attack(GD.m_MyMob, fade, this.m_KEY, this.m_TarMob, damage, critical, samplePos, 0, this.m_HitPos, this.m_AttackWeapone, localEulerAngles.x, localEulerAngles.y);
						}
					} else if (!this.m_Owner.m_IsUser && (double)this.m_Owner.m_stMonsterData.Dmg_Range != 0.0) {
						Player[] targets = GameManager.Inst().FindDistanceUser(null, this.m_HitPos, this.m_Owner, this.m_Owner.m_stMonsterData.Dmg_Range);
						AIManager.Inst().MSG_AttackList(this.m_Owner.m_Mob, this.m_KEY, targets, this.m_AttackWeapone, this.m_HitPos, 0);
					} else {
						AIManager.Inst().MSG_Attack(this.m_Owner.m_Mob, 0, this.m_KEY, this.m_TarMob, 1, this.m_AttackWeapone, samplePos, 0, this.m_HitPos, localEulerAngles.x, localEulerAngles.y);
					}
					this.m_Attack = true;
					this.DeleteArrow(samplePos, true);
					hit = true;
					break;
				}
			}
			RaycastHit raycastHit;
			// A raycast limited by team is the last check, for targets the point samples missed.
			if (!hit && FN.ArrowTargetUser(oldPos, newPos, this.m_Owner.m_Team, out raycastHit)) {
				hit = true;
				GameObject gameObject = raycastHit.collider.gameObject;
				Player player = null;
				if (gameObject != null) {
					player = gameObject.GetComponent<Player>();
				}
				if (player != null) {
					this.m_TarMob = player.m_Mob;
					this.m_HitPos = newPos;
					Vector3 localEulerAngles = this.m_Trans.localEulerAngles;
					if ((int)this.m_Owner.m_Mob < FN.MAX_USER) {
						if (this.m_Owner.m_Mob == GD.m_MyMob) {
							ushort critical = 0;
							ushort damage = FN.GetDamage(GD.m_MyPlayer.m_ScoreCritical, GD.m_MyPlayer.m_ScoreAtk, player.m_ScoreDefense, ref critical);
							NetMSGManager.MSG_Attack(GD.m_MyMob, fade, this.m_KEY, this.m_TarMob, damage, critical, newPos, 0, this.m_HitPos, this.m_AttackWeapone, localEulerAngles.x, localEulerAngles.y);
						}
					} else if (!this.m_Owner.m_IsUser && (double)this.m_Owner.m_stMonsterData.Dmg_Range != 0.0) {
						Player[] targets = GameManager.Inst().FindDistanceUser(null, this.m_HitPos, this.m_Owner, this.m_Owner.m_stMonsterData.Dmg_Range);
						AIManager.Inst().MSG_AttackList(this.m_Owner.m_Mob, this.m_KEY, targets, this.m_AttackWeapone, this.m_HitPos, 0);
					} else {
						AIManager.Inst().MSG_Attack(this.m_Owner.m_Mob, 0, this.m_KEY, this.m_TarMob, 1, this.m_AttackWeapone, newPos, 0, this.m_HitPos, localEulerAngles.x, localEulerAngles.y);
					}
					this.m_Attack = true;
					this.DeleteArrow(raycastHit.point, true);
					hit = true;
				}
			}
		}
		// An obstacle ends the flight at the blocking point, with no hit reported to the owner.
		if (blockPos != Vector3.zero) {
			this.DeleteArrow(blockPos, false);
			return;
		}
		if (!hit && this.m_bGuided && reached) {
			this.DeleteArrow(Vector3.zero, false);
			return;
		}
		// While still in straight flight, the projectile keeps its pitch.
		if ((double)this.m_LifeTime <= (double)this.m_AttackLineTime) {
			return;
		}
		if (!this.m_bGuided) {
			Vector3 localEulerAngles = this.m_Trans.localEulerAngles;
			localEulerAngles.x += Time.fixedDeltaTime * 8f;
			// The upward-shot bonus drop applies only during the first 3 s of lifetime.
			if (this.m_fShotAngle != 0f && (double)this.m_LifeTime < 3.0) {
				localEulerAngles.x += Time.fixedDeltaTime * this.m_fShotAngle;
			}
			this.m_Trans.localEulerAngles = localEulerAngles;
		}
	}

	/// <summary>
	/// hitpos equal to Vector3.zero means remove the projectile without an effect. bhit is passed
	/// to the owner's ArrowResult, and only for user owners.
	/// </summary>
	public void DeleteArrow(Vector3 hitpos, bool bhit = true) {
		if (!this.m_Life) {
			return;
		}
		if (this.m_Owner != null && this.m_Owner.m_IsUser) {
			this.m_Owner.ArrowResult(bhit);
		}
		this.m_Life = false;
		FN.DestroyObject(base.gameObject, false);
		if (hitpos == Vector3.zero) {
			return;
		}
		// Effects are spawned only when the impact point is visible on screen.
		if (!FN.IsInCameraAndScreen(hitpos)) {
			return;
		}
		Player player = GameManager.Inst().FindMob(this.m_Owner.m_Mob);
		if (player != null) {
			GameObject hitObject = player.GetHitObject(false);
			if (hitObject != null) {
				GameObject gameObject = FN.CreateGameObject(null, hitObject, hitpos, Vector3.zero, false);
				RemoveObjectTime removeObjectTime = gameObject.GetComponent<RemoveObjectTime>();
				if (removeObjectTime == null) {
					removeObjectTime = gameObject.AddComponent<RemoveObjectTime>();
				}
				// The hit effect removes itself after 2 s, and the hit sound after 1 s. The 1 s
				// timer is set only when RemoveObjectTime had to be added.
				removeObjectTime.Reset(2f);
			}
			if (this.m_HitSound != null && !this.m_HitSound.Equals(string.Empty)) {
				GameObject gameObject2 = ResourcesManager.Load(this.m_HitSound);
				if (gameObject2 != null) {
					GameObject gameObject3 = FN.CreateGameObject(null, gameObject2, this.m_Trans.localPosition, Vector3.zero, false);
					RemoveObjectTime removeObjectTime2 = gameObject3.GetComponent<RemoveObjectTime>();
					if (removeObjectTime2 == null) {
						removeObjectTime2 = gameObject3.AddComponent<RemoveObjectTime>();
						removeObjectTime2.Reset(1f);
					}
				}
			}
		}
	}
}
