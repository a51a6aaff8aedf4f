/*
 * Runs the startup update pipeline: it downloads an asset list, fetches each asset newer than a
 * locally saved counter, then loads localization, client settings and a system table before moving
 * to the login scene. Awake fixes the data path and seek file path, Start reads the saved counter,
 * and that starts a chain where each step launches the next coroutine only after its own request
 * succeeds. Update drives the asset phase one download at a time, using m_LodingAssetVersion and
 * the static m_Currentseek as a handshake with GetAsset. Any failure stops the chain at a popup, a
 * notice or a store prompt, and RejoinEvent reloads the scene to start over from the saved
 * counter.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Text;

using System.Collections.Generic;


	public class AssetUpdate : MonoBehaviour
	{
		/// <summary>
		/// Base URL used to build every request URL in this class; Awake fills it from
		/// GD.UPDATE_WEB, so nothing may request before Awake has run.
		/// </summary>
		public static string m_AssetServerAdress = string.Empty;
		
		/// <summary>
		/// File name appended to the data path by Init; the file holds the seek counter as plain
		/// decimal text.
		/// </summary>
		private string m_Verstion_file = "/currentseek.cnt";
		/// <summary>
		/// Popup shown by ReEventPopup on failures; it and m_ReEventPopupMsg must be assigned in
		/// the scene or the failure path throws.
		/// </summary>
		public GameObject m_ReEventPopup;
		public UILabel m_ReEventPopupMsg;
		
		/// <summary>
		/// Asset rows keyed by their index column; SortedDictionary enumerates keys in ascending
		/// order, which GetNextAsset and UpdateAssetCount rely on.
		/// </summary>
		private static SortedDictionary<int,STRUCT_ASSET> m_DBAssetList;
				
		private static AssetUpdate m_instance;
		private string m_Filepath;

		/// <summary>
		/// Index of the last asset fully downloaded and saved. Assets whose key is less than or
		/// equal to it count as installed, and it is written to disk after every asset so a restart
		/// resumes from there.
		/// </summary>
		public static int m_Currentseek = 0;

		/// <summary>
		/// Index of the download now in flight. Update starts a new download only while this equals
		/// m_Currentseek, which limits the asset phase to one request at a time.
		/// </summary>
		int m_LodingAssetVersion = 0;
		int m_StartAssetVersion = 0;

		/// <summary>
		/// Totals for the progress bar: the number of assets pending when the list was loaded, and
		/// how many have been started so far.
		/// </summary>
		int m_DownAssetTotalCount = 0;
		int m_DownAssetCount = 0;

		/// <summary>
		/// Gate for the per-frame asset loop in Update; set once the asset list is parsed and
		/// cleared when no asset remains.
		/// </summary>
		private bool m_AssetTableLoading = false;
		/// <summary>
		/// Seconds counted with Time.deltaTime while a request is pending; each coroutine resets it
		/// before polling, which works because the coroutines run one after another.
		/// </summary>
		private float WWWUpdateTimeOut = 0;

		private uint totalDownLoad = 10;
		
		/// <summary>
		/// One row of AssetList.csv: version is the row's index, and path and assetname form both
		/// the download URL and the local save location.
		/// </summary>
		public class STRUCT_ASSET
		{
			public int version;
			public string path;
			public string assetname;
		}
		
		void Awake()
		{
			// Turns off Unity's default logger, so Debug.Log calls such as the one in
			// GetClientData print nothing.
			Debug.logger.logEnabled = false;
			FN.CheckLanguage();
			
			QualitySettings.SetQualityLevel(0);
			QualitySettings.vSyncCount = 0; 
			Application.targetFrameRate = 60; 
			
			Application.runInBackground = true;	 
			m_AssetServerAdress = GD.UPDATE_WEB;
			
			// FN.DataPath must be set before Init, because Init builds m_Filepath from it.
			FN.DataPath = Application.persistentDataPath;
			
			Screen.sleepTimeout = (int)SleepTimeout.NeverSleep;			

			
			Init();	
		} 
		
		/// <summary>
		/// Reading the seek counter starts the whole download chain, so the pipeline begins on the
		/// first Start.
		/// </summary>
		void Start()
		{	
			LoadCurrentSeek();
		}
		
		/// <summary>
		/// Overwrites the seek file with 0, so the next GetCurrentSeek treats every asset with a
		/// positive index as pending. FileMode.Create truncates any longer content that is already
		/// there.
		/// </summary>
		public void ResetVersion()
		{
			FileStream fileLocalCache = new FileStream(m_Filepath, FileMode.Create, FileAccess.Write);
			fileLocalCache.Seek(0, SeekOrigin.Begin);
			string seek = "0";
			fileLocalCache.Write(System.Text.Encoding.ASCII.GetBytes(seek), 0, seek.Length);
			fileLocalCache.Flush();
			fileLocalCache.Close();
			fileLocalCache.Dispose();
			fileLocalCache = null;
		}
		
		/// <summary>
		/// Returns a scene instance if one exists and otherwise creates one on a new GameObject.
		/// Init is called in both cases so that m_Filepath is set even when Awake has not run yet.
		/// </summary>
		public static AssetUpdate Instance()
		{
			if(m_instance == null)
			{
				m_instance = FindObjectOfType(typeof(AssetUpdate)) as AssetUpdate;
				if(m_instance)
				{
					m_instance.Init();
				}
			}
			if (m_instance == null)
			{
				GameObject GO = new GameObject("AssetUpdate");
				m_instance = GO.AddComponent(typeof(AssetUpdate)) as AssetUpdate;
				m_instance.Init();
			}
			
			return m_instance;
		}
		
		void Init()
		{
			m_Filepath =  FN.DataPath + m_Verstion_file;
		}
		
		public void RejoinEvent()
		{
			// Reloading the scene runs Awake and Start again, which restarts the chain from the
			// counter last saved to disk.
			Application.LoadLevel("UpdateScene");
		}
		
		/// <summary>
		/// Shows the failure popup with a localized message. The failure paths stop their coroutine
		/// after this call, so the pipeline waits for the user to act.
		/// </summary>
		private void ReEventPopup(string msgkey)
		{
			m_ReEventPopup.SetActive(true);
			m_ReEventPopupMsg.text = Localization.Get(msgkey); 
		}
		
		/// <summary>
		/// Downloads the client settings CSV, applies its key rows, and only then starts
		/// GetSystemTable. A timeout of 25 seconds, a network error, a bad value or a prompted
		/// store or notice stops the chain here.
		/// </summary>
		private IEnumerator GetClientData( string url )
		{
			// 클라이언트 데이타 변경되었는지 ?
			
			WWW www = new WWW( url );
			
			// timeout_ 시간 초과 처리.
			WWWUpdateTimeOut = 0.0f;
			
			// Polls once per frame until the request finishes or reports an error; the loop itself
			// never throws on failure, so the check after it decides the outcome.
			while( !www.isDone && string.IsNullOrEmpty( www.error ) )
			{
				WWWUpdateTimeOut += Time.deltaTime;
				if( WWWUpdateTimeOut >= 25f)
				{
					ReEventPopup("update_msg_2");	// 업데이트 실패
					yield break;				
				}
				
				LoginManager.Instance ().LodingBar (www.progress);
				
				yield return 0;
			}

			if( www.error != null )
			{
				ReEventPopup("update_msg_2");	// 업데이트 실패
				yield break;
			}
			else if( www.isDone )
			{
				// An empty folder argument places the file directly under the data path, which is
				// where the read below looks for it.
				SaveTable (www.bytes, string.Empty, "clientdata.csv");
				
				string path = FN.DataPath + "/clientdata.csv";
				List<Dictionary<string, object>> loaded = null;
				loaded = CSVReader.Read (path);

				for (int i = 0; i < loaded.Count; i++) 
				{
					Dictionary<string, object> p = loaded [i];

					// The first header of the file carries a byte order mark, so the column name
					// has to include U+FEFF to match.
					string key = p["\uFEFFkey"].ToString();
					string val = p["value"].ToString();
					
					// Rows are applied in file order. A row that stops the coroutine, such as a
					// newer store_version, prevents any later row from being applied.
					if (key.Equals("logintime"))
					{
						int value = 0;
						// A logintime value that cannot be parsed falls back to 30 instead of
						// failing the update.
						if (!int.TryParse (val, out value))
						{
							value = 30;	// 기본값
						}

						FN.WEB_LOGIN_TIME = value;
					}

					if (key.Equals ("store_version"))
					{
						int value = 0;
						if (!int.TryParse (val, out value))
						{
							LoginManager.Instance().NetError(1000);
							yield break;
						}

						// 강제 업데이트
						if (value > GD.STORE_VERSION)
						{
							LoginManager.Instance ().StoreUpdate ();
							yield break;
						}
					}

					if (key.Equals ("checktime")) 
					{
						try
						{
							// The expected format is two-digit year, month, day, hour and minute,
							// parsed with the invariant culture. If the time is earlier than the
							// current time from FN.DateTime_KoreanUtcNew, a notice is shown and
							// the chain stops. A parse failure lands in the catch and shows the
							// update failure popup.
							GD.SERVER_CHECK_TIME = System.DateTime.ParseExact (val.ToString (), "yy-MM-dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
							Debug.Log ("--"+GD.SERVER_CHECK_TIME.ToString());
							System.DateTime time = FN.DateTime_KoreanUtcNew();
							if (GD.SERVER_CHECK_TIME.Ticks < time.Ticks) 
							{
								LoginManager.Instance ().ShowNotice ();
								yield break;
							}
						}
						catch(System.Exception)
						{
							ReEventPopup ("update_msg_2");	// 업데이트 실패
							yield break;
						}
					}
				}
			}

			// Reached only when every row was applied without stopping, including the case where
			// the download completed with an empty table.
			string urlsystem = m_AssetServerAdress + "tables/System.csv";
			StartCoroutine(GetSystemTable(urlsystem));
			yield break;
		}

		/// <summary>
		/// Downloads System.csv and copies each known DEF_TYPE row into static FN settings, then
		/// fills the loading bar and moves to the login scene. Failures show update_msg_3, so they
		/// can be told apart from client data failures.
		/// </summary>
		private IEnumerator GetSystemTable(string url)
		{
			WWW www = new WWW( url );
			
			// timeout_ 시간 초과 처리.
			WWWUpdateTimeOut = 0.0f;
			
			while( !www.isDone && string.IsNullOrEmpty( www.error ) )
			{
				WWWUpdateTimeOut += Time.deltaTime;
				if( WWWUpdateTimeOut >= 25f)
				{
					ReEventPopup("update_msg_3");	// 업데이트 실패
					yield break;				
				}
				
				LoginManager.Instance ().LodingBar (www.progress);
				
				yield return 0;
			}
			
			if( www.error != null )
			{
				ReEventPopup("update_msg_3");	// 업데이트 실패
				
				yield break;
			}
			else if( www.isDone )
			{
				// The save, the read and every row lookup share one try block. A missing p1, p2 or
				// p3 column throws and is reported as a failed update, while a value that does not
				// parse only falls back to the default written in the branch.
				try
				{
					SaveTable ( www.bytes, "tables", "System.csv" );
				
					string path = FN.DataPath + "/tables/System.csv";
					List<Dictionary<string, object>> loaded = null;
					loaded = CSVReader.Read (path);
				
					// Rows whose DEF_TYPE matches no branch are ignored. When a key appears twice,
					// the later row overwrites the earlier one.
					for (int i = 0; i < loaded.Count; i++) 
					{
						Dictionary<string, object> p = loaded [i];
						string keystring = p["DEF_TYPE"].ToString();
						string value = string.Empty;
					
						if (keystring.Equals ("MATCH_S_T_1"))
						{
							value = p["p1"].ToString();
							// TryParse writes the static field directly and stores zero when
							// parsing fails, so the default must be assigned afterward, as each
							// branch does.
							if (!float.TryParse (value, out FN.MATCH_S_T_1)) 
							{
								FN.MATCH_S_T_1 = 11;	// 기본값
							}
						}
						else if (keystring.Equals ("MATCH_S_T_2"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.MATCH_S_T_2)) 
							{
								FN.MATCH_S_T_2 = 14;	// 기본값
							}
						}
						else if (keystring.Equals ("MATCH_S_T_3"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.MATCH_S_T_3)) 
							{
								FN.MATCH_S_T_3 = 17;	// 기본값
							}
						}
						else if (keystring.Equals ("MATCH_S_T_4"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.MATCH_S_T_4)) 
							{
								FN.MATCH_S_T_4 = 21;	// 기본값
							}
						}
						else if (keystring.Equals ("MATCH_S_T_5"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.MATCH_S_T_5)) 
							{
								FN.MATCH_S_T_5 = 24;	// 기본값
							}
						}
						else if (keystring.Equals ("MATCH_S_U_1"))
						{
							value = p["p1"].ToString();
							if (!int.TryParse (value, out FN.MATCH_S_U_1)) 
							{
								FN.MATCH_S_U_1 = 2;	// 기본값
							}
						}
						else if (keystring.Equals ("MATCH_S_U_2"))
						{
							value = p["p1"].ToString();
							if (!int.TryParse (value, out FN.MATCH_S_U_2)) 
							{
								FN.MATCH_S_U_2 = 4;	// 기본값
							}
						}
						else if (keystring.Equals ("MATCH_S_U_3"))
						{
							value = p["p1"].ToString();
							if (!int.TryParse (value, out FN.MATCH_S_U_3)) 
							{
								FN.MATCH_S_U_3 = 6;	// 기본값
							}
						}
						else if (keystring.Equals ("MATCH_S_U_4"))
						{
							value = p["p1"].ToString();
							if (!int.TryParse (value, out FN.MATCH_S_U_4)) 
							{
								FN.MATCH_S_U_4 = 9;	// 기본값
							}
						}
						else if (keystring.Equals ("GOLD_TILE_EXP"))
						{
							value = p["p1"].ToString();
							if (!int.TryParse (value, out FN.GOLD_TILE_EXP)) 
							{
								FN.GOLD_TILE_EXP = 6;	// 기본값
							}
						}
						else if (keystring.Equals ("SUMMON_DIST"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.SUMMON_DIST)) 
							{
								FN.SUMMON_DIST = 10.0f;	// 기본값
							}
						}
						else if (keystring.Equals ("ARROW_LIFE_TIME"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.ARROW_LIFE_TIME)) 
							{
								FN.ARROW_LIFE_TIME = 7.0f;	// 기본값
							}
						}
						else if (keystring.Equals ("ARROW_SPEED"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.ARROW_SPEED)) 
							{
								FN.ARROW_SPEED = 15.0f;	// 기본값
							}
						}
						else if (keystring.Equals ("CAM_VIEWSPEED"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.CAM_VIEWSPEED)) 
							{
								FN.CAM_VIEWSPEED = 180.0f;	// 기본값
							}
						}
						else if (keystring.Equals ("BULLET_LIFE_TIME"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.BULLET_LIFE_TIME)) 
							{
								FN.BULLET_LIFE_TIME = 7.0f;	// 기본값
							}
						}
						else if (keystring.Equals ("BULLET_SPEED"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.BULLET_SPEED)) 
							{
								FN.BULLET_SPEED = 15.0f;	// 기본값
							}
						}
						else if (keystring.Equals ("BOMB_LIFE_TIME"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.BOMB_LIFE_TIME)) 
							{
								FN.BOMB_LIFE_TIME = 7.0f;	// 기본값
							}
						}
						else if (keystring.Equals ("BOMB_SPEED"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.BOMB_SPEED)) 
							{
								FN.BOMB_SPEED = 15.0f;	// 기본값
							}
						}
						else if (keystring.Equals ("ATTACK_RANGE_DECREASE"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.ATTACK_RANGE_DECREASE)) 
							{
								FN.ATTACK_RANGE_DECREASE = 10.0f;	// 기본값
							}
						}
						else if (keystring.Equals ("PLAYER_BASE_SPEED"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.PLAYER_BASE_SPEED)) 
							{
								FN.PLAYER_BASE_SPEED = 2.0f;	// 기본값
							}
						}

						else if (keystring.Equals ("PLAYER_BASE_JUMP"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.PLAYER_BASE_JUMP))
							{
								FN.PLAYER_BASE_JUMP = 5.5f;	// 기본값
							}
						}
						else if (keystring.Equals ("BOX_ATTACK_COOL")) 
						{	
							value = p["p1"].ToString ();
							if (!float.TryParse (value, out FN.BOX_ATTACK_COOL)) 
							{
								FN.BOX_ATTACK_COOL = 0.5f;	// 기본값
							}
						}
						else if (keystring.Equals ("MOVE_UP_TIME"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.MOVE_UP_TIME)) 
							{
								FN.MOVE_UP_TIME = 2.0f;	// 기본값
							}
						}
						else if (keystring.Equals ("LONG_ATTACK_PRESS_TIME"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.LONG_ATTACK_PRESS_TIME)) 
							{
								FN.LONG_ATTACK_PRESS_TIME = 0.5f;	// 기본값
							}
						}
						else if (keystring.Equals ("UNIT_COLOR_MYTEAMUSER"))
						{
							// Color parts are read on a 0 to 255 scale and divided by 255 to get
							// Unity's 0 to 1 range. For example, 255 becomes 1.0 and 128 becomes
							// about 0.502. Only r, g and b are set, so alpha keeps its previous
							// value.
							float rr, gg, bb;
							
							value = p["p1"].ToString();
							if (!float.TryParse (value, out rr)) 
							{
								rr = 1;	// 기본값
							}
							
							value = p["p2"].ToString();
							if (!float.TryParse (value, out gg)) 
							{
								gg = 1;	// 기본값
							}
							
							value = p["p3"].ToString();
							if (!float.TryParse (value, out bb)) 
							{
								bb = 1;	// 기본값
							}
							
							FN.UNIT_COLOR_MYTEAMUSER.r = rr / 255f;
							FN.UNIT_COLOR_MYTEAMUSER.g = gg / 255f;
							FN.UNIT_COLOR_MYTEAMUSER.b = bb / 255f;
						}
						else if (keystring.Equals ("UNIT_COLOR_TNEMYUSER"))
						{
							float rr, gg, bb;
							
							value = p["p1"].ToString();
							if (!float.TryParse (value, out rr)) 
							{
								rr = 1;	// 기본값
							}
							
							value = p["p2"].ToString();
							if (!float.TryParse (value, out gg)) 
							{
								gg = 1;	// 기본값
							}
							
							value = p["p3"].ToString();
							if (!float.TryParse (value, out bb)) 
							{
								bb = 1;	// 기본값
							}
							
							FN.UNIT_COLOR_TNEMYUSER.r = rr / 255f;
							FN.UNIT_COLOR_TNEMYUSER.g = gg / 255f;
							FN.UNIT_COLOR_TNEMYUSER.b = bb / 255f;
						}
						else if (keystring.Equals ("UNIT_COLOR_MYTEAMMONSTER"))
						{
							float rr, gg, bb;
							
							value = p["p1"].ToString();
							if (!float.TryParse (value, out rr)) 
							{
								rr = 1;	// 기본값
							}
							
							value = p["p2"].ToString();
							if (!float.TryParse (value, out gg)) 
							{
								gg = 1;	// 기본값
							}
							
							value = p["p3"].ToString();
							if (!float.TryParse (value, out bb)) 
							{
								bb = 1;	// 기본값
							}
							
							FN.UNIT_COLOR_MYTEAMMONSTER.r = rr / 255f;
							FN.UNIT_COLOR_MYTEAMMONSTER.g = gg / 255f;
							FN.UNIT_COLOR_MYTEAMMONSTER.b = bb / 255f;
						}
						else if (keystring.Equals ("UNIT_COLOR_TNEMYMONSTER"))
						{
							float rr, gg, bb;
							
							value = p["p1"].ToString();
							if (!float.TryParse (value, out rr)) 
							{
								rr = 1;	// 기본값
							}
							
							value = p["p2"].ToString();
							if (!float.TryParse (value, out gg)) 
							{
								gg = 1;	// 기본값
							}
							
							value = p["p3"].ToString();
							if (!float.TryParse (value, out bb)) 
							{
								bb = 1;	// 기본값
							}
							
							FN.UNIT_COLOR_TNEMYMONSTER.r = rr / 255f;
							FN.UNIT_COLOR_TNEMYMONSTER.g = gg / 255f;
							FN.UNIT_COLOR_TNEMYMONSTER.b = bb / 255f;
						}
						else if (keystring.Equals ("MY_PLAYER_EQUIP_HIDE"))
						{
							value = p["p1"].ToString();
							if (!int.TryParse (value, out FN.MY_PLAYER_EQUIP_HIDE)) 
							{
								FN.MY_PLAYER_EQUIP_HIDE = 23;
							}
						}
						else if (keystring.Equals ("CAM_EYE_POS"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.CAM_EYE_POS.x)) 
							{
								FN.CAM_EYE_POS.x = 0.0f;
							}
							
							value = p["p2"].ToString();
							if (!float.TryParse (value, out FN.CAM_EYE_POS.y)) 
							{
								FN.CAM_EYE_POS.y = 1.5f;
							}
							
							value = p["p3"].ToString();
							if (!float.TryParse (value, out FN.CAM_EYE_POS.z)) 
							{
								FN.CAM_EYE_POS.z = 0.0f;
							}
						}
						else if (keystring.Equals ("CAM_VIEW_ANGLE_MAXDOWN"))
						{
							value = p["p1"].ToString();
							
							float getValue = 0;
							if (!float.TryParse (value, out getValue)) 
							{
								getValue = 80;
							}
							
							// The value is clamped to the range 0 to 90. For example, 120 becomes
							// 90 and -5 becomes 0.
							if (getValue < 0)
							{
								getValue = 0;
							}
							if (getValue > 90)
							{
								getValue = 90;
							}
							
							FN.CAM_VIEW_ANGLE_MAXDOWN = getValue;
						}
						else if (keystring.Equals ("CAM_VIEW_ANGLE_MAXUP"))
						{
							value = p["p1"].ToString();
							
							float getValue = 0;
							if (!float.TryParse (value, out getValue)) 
							{
								getValue = -80;
							}
							
							// The value is clamped to the range 270 to 360. For example, 300 is
							// kept, 10 becomes 270 and 400 becomes 360.
							if (getValue > 360)
							{
								getValue = 360;
							}
							if (getValue < 270)
							{
								getValue = 270;
							}
							
							FN.CAM_VIEW_ANGLE_MAXUP = getValue;
						}
						else if (keystring.Equals ("MOVE_ANIMATION_CRITERION"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.MOVE_ANIMATION_CRITERION)) 
							{
								FN.MOVE_ANIMATION_CRITERION = 5;
							}
						}
						else if (keystring.Equals ("USER_VIEW_ANGLE_MAX"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.USER_VIEW_ANGLE_MAX)) 
							{
								FN.USER_VIEW_ANGLE_MAX = 90;	// 기본값
							}
						}
						else if (keystring.Equals ("USER_VIEW_ANGLE_CORRECTION"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.USER_VIEW_ANGLE_CORRECTION)) 
							{
								FN.USER_VIEW_ANGLE_CORRECTION = 45;	// 기본값
							}
						}
						else if (keystring.Equals ("USER_NAME_HEIGHT"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.USER_NAME_HEIGHT)) 
							{
								FN.USER_NAME_HEIGHT = 1.5f;	// 기본값
							}
						}
						else if (keystring.Equals ("MaxValueMaxHP"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.MaxValueMaxHP)) 
							{
								FN.MaxValueMaxHP = 100.0f;	// 기본값
							}
						}
						else if (keystring.Equals ("MaxValueMaxMP"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.MaxValueMaxMP)) 
							{
								FN.MaxValueMaxMP = 100.0f;	// 기본값
							}
						}
						else if (keystring.Equals ("MaxValueChargeHP"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.MaxValueChargeHP)) 
							{
								FN.MaxValueChargeHP = 50.0f;	// 기본값
							}
						}
						else if (keystring.Equals ("MaxValueChargeMP"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.MaxValueChargeMP)) 
							{
								FN.MaxValueChargeMP = 50.0f;	// 기본값
							}
						}
						else if (keystring.Equals ("MaxValueDefense"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.MaxValueDefense)) 
							{
								FN.MaxValueDefense = 1000.0f;	// 기본값
							}
						}
						else if (keystring.Equals ("MaxValueMoveSpeed"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.MaxValueMoveSpeed)) 
							{
								FN.MaxValueMoveSpeed = 30.0f;	// 기본값
							}
						}
						else if (keystring.Equals ("MaxValueAttackAgile"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.MaxValueAttackAgile)) 
							{
								FN.MaxValueAttackAgile = 20.0f;	// 기본값
							}
						}
						else if (keystring.Equals ("MaxValueCritical"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.MaxValueCritical)) 
							{
								FN.MaxValueCritical = 50.0f;	// 기본값
							}
						}
						else if (keystring.Equals ("MaxValueDamage"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.MaxValueDamage)) 
							{
								FN.MaxValueDamage = 3000.0f;	// 기본값
							}
						}
						else if (keystring.Equals ("MaxValueAttackRange"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.MaxValueAttackRange)) 
							{
								FN.MaxValueAttackRange = 30.0f;	// 기본값
							}
						}
						else if (keystring.Equals ("MaxValueDamageRange"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.MaxValueDamageRange)) 
							{
								FN.MaxValueDamageRange = 10.0f;	// 기본값
							}
						}
						else if (keystring.Equals ("CameraAddPos"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.CAM_ADD_POS.x)) 
							{
								FN.CAM_ADD_POS.x = 0.0f;
							}
							
							value = p["p2"].ToString();
							if (!float.TryParse (value, out FN.CAM_ADD_POS.y)) 
							{
								FN.CAM_ADD_POS.y = 0.5f;
							}
							
							value = p["p3"].ToString();
							if (!float.TryParse (value, out FN.CAM_ADD_POS.z)) 
							{
								FN.CAM_ADD_POS.z = -0.5f;
							}
							
							// The camera distance is kept in sync with the offset. With the
							// fallback offset (0, 0.5, -0.5), the magnitude is about 0.707.
							FN.AddCamDist = FN.CAM_ADD_POS.magnitude;	//시야 조정 거리
						}
						else if (keystring.Equals ("HIDEW_OFF_POS1"))
						{
							// These branches fill entries 1 through 4 of the offset arrays, and
							// entry 0 is not written by this table.
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.HIDEWEAPONE_OFFSET_POS[1].x)) 
							{
								FN.HIDEWEAPONE_OFFSET_POS[1].x = 0.0f;
							}
							value = p["p2"].ToString();
							if (!float.TryParse (value, out FN.HIDEWEAPONE_OFFSET_POS[1].y)) 
							{
								FN.HIDEWEAPONE_OFFSET_POS[1].y =  0.347f;	// 기본 값
							}
							value = p["p3"].ToString();
							if (!float.TryParse (value, out FN.HIDEWEAPONE_OFFSET_POS[1].z)) 
							{
								FN.HIDEWEAPONE_OFFSET_POS[1].z = 0.0f; // 기본 값
							}
						}
						else if (keystring.Equals ("HIDEW_OFF_POS2"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.HIDEWEAPONE_OFFSET_POS[2].x)) 
							{
								FN.HIDEWEAPONE_OFFSET_POS[2].x = 0.0f; 
							}
							value = p["p2"].ToString();
							if (!float.TryParse (value, out FN.HIDEWEAPONE_OFFSET_POS[2].y)) 
							{
								FN.HIDEWEAPONE_OFFSET_POS[2].y = 0.0f; 
							}
							value = p["p3"].ToString();
							if (!float.TryParse (value, out FN.HIDEWEAPONE_OFFSET_POS[2].z)) 
							{
								FN.HIDEWEAPONE_OFFSET_POS[2].z = 0.0f; 
							}
						}
						else if (keystring.Equals ("HIDEW_OFF_POS3"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.HIDEWEAPONE_OFFSET_POS[3].x)) 
							{
								FN.HIDEWEAPONE_OFFSET_POS[3].x = 0.0f;
							}
							value = p["p2"].ToString();
							if (!float.TryParse (value, out FN.HIDEWEAPONE_OFFSET_POS[3].y)) 
							{
								FN.HIDEWEAPONE_OFFSET_POS[3].y =  0.21f;	// 기본 값
							}
							value = p["p3"].ToString();
							if (!float.TryParse (value, out FN.HIDEWEAPONE_OFFSET_POS[3].z)) 
							{
								FN.HIDEWEAPONE_OFFSET_POS[3].z = -0.1f;	// 기본 값
							}
						}
						else if (keystring.Equals ("HIDEW_OFF_POS4"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.HIDEWEAPONE_OFFSET_POS[4].x))
							{
								FN.HIDEWEAPONE_OFFSET_POS[4].x = 0.092f;	// 기본 값
							}
							value = p["p2"].ToString();
							if (!float.TryParse (value, out FN.HIDEWEAPONE_OFFSET_POS[4].y))
							{
								FN.HIDEWEAPONE_OFFSET_POS[4].y =  0.335f;	// 기본 값
							}
							value = p["p3"].ToString();
							if (!float.TryParse (value, out FN.HIDEWEAPONE_OFFSET_POS[4].z)) 
							{
								FN.HIDEWEAPONE_OFFSET_POS[4].z = -0.19f;	// 기본 값
							}
						}
						else if (keystring.Equals ("HIDEW_OFF_ANGLE1"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.HIDEWEAPONE_OFFSET_ANGLE[1].x)) 
							{
								FN.HIDEWEAPONE_OFFSET_ANGLE[1].x = 0.0f;
							}
							value = p["p2"].ToString();
							if (!float.TryParse (value, out FN.HIDEWEAPONE_OFFSET_ANGLE[1].y)) 
							{
								FN.HIDEWEAPONE_OFFSET_ANGLE[1].y = 0.0f; 
							}
							value = p["p3"].ToString();
							if (!float.TryParse (value, out FN.HIDEWEAPONE_OFFSET_ANGLE[1].z)) 
							{
								FN.HIDEWEAPONE_OFFSET_ANGLE[1].z = 0.0f; 
							}
						}
						else if (keystring.Equals ("HIDEW_OFF_ANGLE2"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.HIDEWEAPONE_OFFSET_ANGLE[2].x))
							{
								FN.HIDEWEAPONE_OFFSET_ANGLE[2].x = 0.0f;
							}
							value = p["p2"].ToString();
							if (!float.TryParse (value, out FN.HIDEWEAPONE_OFFSET_ANGLE[2].y)) 
							{
								FN.HIDEWEAPONE_OFFSET_ANGLE[2].y =  0.0f;
							}
							value = p["p3"].ToString();
							if (!float.TryParse (value, out FN.HIDEWEAPONE_OFFSET_ANGLE[2].z)) 
							{
								FN.HIDEWEAPONE_OFFSET_ANGLE[2].z =0.0f;
							}
						}
						else if (keystring.Equals ("HIDEW_OFF_ANGLE3"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.HIDEWEAPONE_OFFSET_ANGLE[3].x)) 
							{
								FN.HIDEWEAPONE_OFFSET_ANGLE[3].x = -90;
							}
							value = p["p2"].ToString();
							if (!float.TryParse (value, out FN.HIDEWEAPONE_OFFSET_ANGLE[3].y)) 
							{
								FN.HIDEWEAPONE_OFFSET_ANGLE[3].y = 0.0f; 
							}
							value = p["p3"].ToString();
							if (!float.TryParse (value, out FN.HIDEWEAPONE_OFFSET_ANGLE[3].z)) 
							{
								FN.HIDEWEAPONE_OFFSET_ANGLE[3].z = 0.0f; 
							}
						}
						else if (keystring.Equals ("HIDEW_OFF_ANGLE4"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.HIDEWEAPONE_OFFSET_ANGLE[4].x))
							{
								FN.HIDEWEAPONE_OFFSET_ANGLE[4].x = 90;	// 기본 값
							}
							value = p["p2"].ToString();
							if (!float.TryParse (value, out FN.HIDEWEAPONE_OFFSET_ANGLE[4].y)) 
							{
								FN.HIDEWEAPONE_OFFSET_ANGLE[4].y =  0;	// 기본 값
							}
							value = p["p3"].ToString();
							if (!float.TryParse (value, out FN.HIDEWEAPONE_OFFSET_ANGLE[4].z)) 
							{
								FN.HIDEWEAPONE_OFFSET_ANGLE[4].z =180;	// 기본 값
							}
						}
						else if (keystring.Equals ("TOWER_TEAM_EXP"))
						{
							value = p["p1"].ToString();
							if (!int.TryParse (value, out FN.TOWER_TEAM_EXP))
							{
								FN.TOWER_TEAM_EXP = 50;
							}
						}

						else if (keystring.Equals ("AI_VIEW"))
						{
							value = p["p1"].ToString();
							if (!float.TryParse (value, out FN.AI_VIEW))
							{
								FN.AI_VIEW = 15;
							}
						}
					}
				}
				catch(System.Exception)
				{
					ReEventPopup ("update_msg_3");	// 업데이트 실패
					yield break;
				}
			}			


			// The asset phase stops the bar at 0.9, and this fills the remaining part once all
			// tables are applied.
			LoginManager.Instance().LodingBar (1f);
			LoginManager.Instance().MoveSceneLogin();

			yield break;
		}
				
		/// <summary>
		/// Runs only the system table step, outside the normal chain, and it still ends by moving
		/// to the login scene on success.
		/// </summary>
		public void LoadSystemTable()
		{
			string urlsystem = m_AssetServerAdress + "tables/System.csv";
			StartCoroutine(GetSystemTable(urlsystem));
		}
		
		/// <summary>
		/// Loads the asset table.
		/// </summary>
		public  void LoadAssetTable()
		{
			// Reads the copy that GetAssetList has just saved, so this must run after that save.
			string path = FN.DataPath + "/tables/AssetList.csv";
			List<Dictionary<string, object>> loaded = null;
			loaded = CSVReader.Read (path);
			
			// The dictionary is rebuilt on every call, so rows from an earlier list do not remain.
			m_DBAssetList = new SortedDictionary<int, STRUCT_ASSET>();
			
			for( int j =0; j < loaded.Count; j++)
			{
				int currentindex = j;
				Dictionary<string, object> p = loaded[currentindex];
				
				STRUCT_ASSET da = new STRUCT_ASSET();
				da.path = p["path"].ToString();
				da.assetname = p["assetname"].ToString();					
				string strIndex = p["\uFEFFindex"].ToString();
				// int.Parse throws on a bad or empty index, and nothing here catches it, so the
				// exception reaches the caller. Rows with a duplicate index overwrite each other
				// and the last one wins.
				int nIndex = int.Parse(strIndex);
				da.version = nIndex;
				
				m_DBAssetList[nIndex]=da;
			}
		}
		
		/// <summary>
		/// Counts the keys strictly greater than the given index. For example, with keys 1, 2, 5
		/// and 8 and an index of 2, the result is 3.
		/// </summary>
		public int UpdateAssetCount(int currentasset)
		{
			int AssetListCounter = 0;
			foreach(KeyValuePair<int, STRUCT_ASSET> _item in m_DBAssetList)      
			{
				if(currentasset < _item.Key)
				{
					AssetListCounter++;
				}
			}
			
			return AssetListCounter;
		}
		
		/// <summary>
		/// Because enumeration is ascending, the first key greater than the index is the smallest
		/// pending one. For example, with keys 1, 2, 5 and 8 and an index of 2, it returns the row
		/// with key 5. It returns null when nothing is pending.
		/// </summary>
		public STRUCT_ASSET GetNextAsset(int currentasset)
		{
			foreach(KeyValuePair<int, STRUCT_ASSET> _item in m_DBAssetList)      
			{
				if(currentasset < _item.Key)
				{
					return _item.Value;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Persists m_Currentseek as ASCII digits; digits and a minus sign are one byte each, so
		/// the string length equals the byte count.
		/// </summary>
		public void SaveCurrentSeek()
		{
			FileStream fileLocalCache = new FileStream(m_Filepath, FileMode.Create, FileAccess.Write);
			fileLocalCache.Seek(0, SeekOrigin.Begin);
			string seek = m_Currentseek.ToString();
			fileLocalCache.Write(System.Text.Encoding.ASCII.GetBytes(seek), 0, seek.Length);
			fileLocalCache.Flush();
			fileLocalCache.Close();
			fileLocalCache.Dispose();
			fileLocalCache = null;
		}
		
		public void LoadCurrentSeek()
		{
			GetCurrentSeek(m_Filepath);
		}
		
		/// <summary>
		/// A missing file means nothing is installed yet and gives 0. Otherwise int.Parse reads the
		/// text, which is ASCII digits written by SaveCurrentSeek and readable as UTF-8, and it
		/// throws if the content is not a number.
		/// </summary>
		private void GetCurrentSeek(string file)
		{
			if (!System.IO.File.Exists(file))
			{
				m_Currentseek = 0;
			}
			else
			{
				byte[] data = System.IO.File.ReadAllBytes(file);
				string content = System.Text.Encoding.UTF8.GetString(data);
				m_Currentseek = int.Parse (content);
			}
			
			// Making the in-flight version equal to the saved counter opens the Update gate for
			// the first download.
			m_LodingAssetVersion = m_Currentseek;
			m_StartAssetVersion = m_Currentseek;
			
			ConnectAssetServerForAssetDownload();
		}
		
		void OnApplicationQuit()
		{			
		}
		
		private IEnumerator GetTableHash( string url )
		{
			WWW www = new WWW( url );
			yield return www;
			
		}
		
		/// <summary>
		/// Writes the bytes to data path/folder/filename and creates the folder if needed.
		/// FileMode.Create replaces an existing file. A zero-length download is logged but still
		/// written, leaving an empty file.
		/// </summary>
		private void SaveTable( byte[] byteData, string folder, string filename )
		{
			
			string _dataPath = FN.DataPath;
			
			if (! System.IO.Directory.Exists ( _dataPath + "/" + folder ))
				System.IO.Directory.CreateDirectory(_dataPath + "/" + folder);
			
			string fileLocalName = _dataPath + "/" + folder + "/" + filename;
			
			FN.Log ("SaveTable Path : " + fileLocalName);
			
			FileStream fileLocalCache = new FileStream(fileLocalName, FileMode.Create, FileAccess.Write);
			fileLocalCache.Seek(0, SeekOrigin.Begin);	
			
			if(byteData.Length == 0)
			{
				FN.Log("BYTE DATA is Zero filename = " + filename);
			}
			
			fileLocalCache.Write(byteData, 0, byteData.Length);
			fileLocalCache.Flush();
			fileLocalCache.Close();
			fileLocalCache.Dispose();
			fileLocalCache = null;
			
			FN.Log ("Table = " + filename + " saved!" );
		}
		
		public void ConnectAssetServerForAssetDownload()
		{
			LoginManager.Instance().SetStateMessage(Localization.Get("l_login_step2"));
			string url = m_AssetServerAdress + "/AssetList.csv";				
			StartCoroutine( GetAssetList(url) );
			
		}
		
		/// <summary>
		/// After a one-second delay, downloads the asset list, saves and parses it, and counts the
		/// pending entries against m_Currentseek. Setting m_AssetTableLoading last hands control to
		/// Update. A timeout here shows a notice instead of the failure popup.
		/// </summary>
		private IEnumerator GetAssetList(string url)
		{
			yield return new WaitForSeconds(1.0f);
			
			WWW www = new WWW( url);

			FN.Log("GetAssetInfo : " + url);

			// timeout_ 시간 초과 처리.
			WWWUpdateTimeOut = 0.0f;
  
			while( !www.isDone && string.IsNullOrEmpty( www.error ) )
			{	

				WWWUpdateTimeOut += Time.deltaTime;
				if( WWWUpdateTimeOut >= 25f )
				{					
					// 접속이 지연되고 있습니다.
					LoginManager.Instance ().ShowNotice();
					yield break;
				}
				
				LoginManager.Instance ().LodingBar (www.progress);
				yield return 0;
			}
   
			// Handle Network Error Return 
			if (www.error != null)
			{
				FN.Log("www.error! " + www.error);
				ReEventPopup("update_msg_1");	// 업데이트 실패
				yield break;
			}
			
			if (www.isDone)
			{
				SaveTable( www.bytes, "tables", "AssetList.csv" );

				LoadAssetTable();
				// The total is taken once, from the counter as it stands now, and is used as the
				// denominator for the whole asset phase.
				m_DownAssetTotalCount = UpdateAssetCount(m_Currentseek);
				
				m_DownAssetCount = 0;
				m_AssetTableLoading = true;
			}
		}
		
		
		/// <summary>
		/// Each frame, while the gate is open, starts the smallest pending asset or, when none
		/// remain, moves on to localization and client data.
		/// </summary>
		void Update()
		{
			if(m_AssetTableLoading)
			{
				// GetAsset sets m_Currentseek to the version it finished, which makes the two
				// values equal again and lets the next download start. If a download fails, the
				// counter does not advance and no further download starts from here.
				if(m_LodingAssetVersion == m_Currentseek)
				{
					STRUCT_ASSET asset = GetNextAsset(m_Currentseek);
					if(asset != null)
					{						
						m_DownAssetCount++;
						string url = m_AssetServerAdress + asset.path +"/"+  asset.assetname;
						StartCoroutine( GetAsset(asset.path, asset.assetname, url, asset.version) );
						// Setting the in-flight version closes the gate on later frames. For
						// example, with a counter of 2 and a next key of 5, the gate stays closed
						// until GetAsset records 5.
						m_LodingAssetVersion = asset.version;
						
						// Asset progress fills 90 percent of the bar. For example, the 3rd of 10
						// assets gives 0.27. The division only runs when an asset was found, so
						// the total was counted from the same list and cannot be zero here.
						float progress = ((float)m_DownAssetCount / (float)m_DownAssetTotalCount )*0.9f;
						
						LoginManager.Instance ().LodingBar (progress);
						
						LoginManager.Instance().UpdateState(string.Format("{0}/{1}", m_DownAssetCount, m_DownAssetTotalCount) );
						LoginManager.Instance().SetStateMessage(string.Format(Localization.Get("l_login_step3"), m_DownAssetCount, m_DownAssetTotalCount));
					}
					else
					{
						// 로컬라이즈 데이타 받아옴.
						m_AssetTableLoading = false;
						
						LoginManager.Instance().SetStateMessage(Localization.Get("l_login_step4"));
						LoginManager.Instance ().LodingBar (0.9f);

						try
						{
							// Localization.csv is expected to have been delivered under tables by
							// the asset phase. If reading or parsing fails, the table error panel
							// is shown and the chain stops.
							byte[] data = System.IO.File.ReadAllBytes( FN.DataPath + "/tables/Localization.csv" );
							Localization.ClearReplacements();
							Localization.LoadCSV ( data, false );

							// next step
							StartCoroutine(GetClientData(GD.WEB_SERVERSTATE_URL));
						}
						catch(System.Exception)
						{
							LoginManager.Instance().m_TableError.SetActive(true);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Checks the target path, downloads one asset, saves it under its folder, and then records
		/// and persists its index. Failing the path check or the request shows update_msg_2 and
		/// leaves the counter unchanged.
		/// </summary>
		private IEnumerator GetAsset (string folder, string filename, string url, int currentindex)
		{
			if (!IsInsideDataPath(folder, filename))
			{
				FN.Log("resourceLoad: " + folder + "/" + filename + " is outside the data path");
				ReEventPopup("update_msg_2");	// 업데이트 실패
				yield break;
			}

			WWW www = new WWW(url);
			yield return www;
			// This waits at least one more frame after the request has completed, even when isDone
			// is already true.
			do{
				yield return null;
			} while (!www.isDone);

			// Handle Network Error Return 
			if (www.error != null)
			{
				FN.Log("resourceLoad: " + www.url + "WWW Error!: " + www.error );
				ReEventPopup("update_msg_2");	// 업데이트 실패
				yield break;
				
			}
			
			SaveAssetBundle(www.bytes, folder, filename );
			
			www.Dispose();
			www = null;
			
			FN.Log(folder +"/" + filename);
			// The counter is updated only after the file has been written, so a restart never
			// skips an asset whose save did not happen.
			m_Currentseek = currentindex;
			SaveCurrentSeek();
			yield break;
		}

			
		private void EndGetAsset()
		{	
		}

		/// <summary>
		/// Resolves both paths and accepts the target only when it starts with the data path plus a
		/// separator and is longer than it. For example, a folder of ".." resolves outside the data
		/// path and is rejected. Paths that GetFullPath cannot resolve also return false.
		/// </summary>
		private static bool IsInsideDataPath(string folder, string filename)
		{
			try
			{
				string basePath = Path.GetFullPath(FN.DataPath + "/");
				string target = Path.GetFullPath(FN.DataPath + "/" + folder + "/" + filename);
				return target.Length > basePath.Length && target.StartsWith(basePath, StringComparison.Ordinal);
			}
			catch (System.Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// CreateDir is always true, so the file always goes to data path/folder/filename, and the
		/// folder is created if missing. FileMode.Create overwrites an older copy of the same
		/// asset.
		/// </summary>
		private void SaveAssetBundle ( byte[] byteData, string folder, string filename )
		{
			string dataPath = FN.DataPath;
			bool CreateDir = true;
			string fileLocalName = dataPath + "/" + filename;
			
			if (CreateDir)
			{
				if (! System.IO.Directory.Exists ( dataPath + "/" + folder ))
					System.IO.Directory.CreateDirectory(dataPath + "/" + folder);
				fileLocalName = dataPath + "/" + folder + "/" + filename;
				
			}

			FileStream fileLocalCache = new FileStream(fileLocalName, FileMode.Create, FileAccess.Write);
			fileLocalCache.Seek(0, SeekOrigin.Begin);

			if(byteData.Length == 0){
				FN.Log( "BYTE DATA is Zero filename = " + filename );
			}
			
			fileLocalCache.Write(byteData, 0, byteData.Length);
			fileLocalCache.Flush();
			fileLocalCache.Close();
			fileLocalCache.Dispose();
			fileLocalCache = null;

			FN.Log ("SaveAssetBundle _" + fileLocalName );
		}
	}
