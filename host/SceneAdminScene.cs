// The AdminScene description (see Scenes.cs).
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterAdminScene()
	{
		// The event page indexes ten slot labels and page buttons and two mode sprites; its OK popup
		// starts hidden.
		ObjectDescription events = new ObjectDescription("UIAdminEvent", typeof(UIAdminEvent));
		events.arrayLengths = new Dictionary<string, int>
		{
			{ "m_EventMode", 2 },
			{ "m_EventLabel", 10 },
			{ "m_SelctPageSprite", 10 },
		};
		events.children = new[] { new ObjectDescription("m_PopupOK") { active = false } };

		// The billing page copies its hidden log row for each purchase found.
		ObjectDescription billing = new ObjectDescription("UIAdminBillingData", typeof(UIAdminBillingData));
		billing.children = new[] { new ObjectDescription("m_ItemLogItem", typeof(UIAdminBillingDataLog)) { active = false } };

		// The row widgets of a user's cards, equipment and achievements; an item's name is the
		// localized label on its uiname object.
		ObjectDescription card = new ObjectDescription("UIAdminCardItem", typeof(UIAdminCardItem));
		card.children = new[] { new ObjectDescription("uiname", typeof(UILabel), typeof(UILocalize)) };
		ObjectDescription equip = new ObjectDescription("UIAdminEquipItem", typeof(UIAdminEquipItem));
		equip.children = new[] { new ObjectDescription("uiname", typeof(UILabel), typeof(UILocalize)) };

		Engine.RegisterScene("AdminScene", events, billing, card, equip,
			new ObjectDescription("UIAdminAchievement", typeof(UIAdminAchievement)));
	}
}
