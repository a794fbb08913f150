// The rewards of the machine scenes: the HUD's free grabs and free coins buttons with the free-grabs alert, the
// toasts (ToastManager and its toast prefab), the fly-off messages (MessageManager and a message prefab for each
// message type it loads); and the local notifications (NotificationDay, NotificationMaxRegen), held in the main
// menu, that NotificationsManager schedules when the game pauses.
using System;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static readonly string[] TOAST_TEXTS = { "FREE COINS!", "ENJOYING PRIZE CLAW? RATE US!", null };

		static void register_rewards()
		{
			resource("toast", "Toasts/Toast", build_toast);
			foreach (MessageManager.MessageTypes type in Enum.GetValues(typeof(MessageManager.MessageTypes)))
			{
				MessageManager.MessageTypes message_type = type;
				if (message_field(message_type) != null)
				{
					resource(message_guid(message_type), "Messages/" + message_type, () => build_message(message_type));
				}
			}
		}

		static void build_rewards(GameObject ui)
		{
			GameObject free_grabs = button(ui, "FreeGrabsButton", "GameUIManager.free_grabs", (int)IncentivizedRewards.Placement.HUD);
			add<ValueVisibilityBinding>(label(free_grabs, "FreeGrabsAlert", "FREE GRABS!").gameObject, "m_named_value", "FreeGrabsAlert.active");
			button(ui, "FreeCoinsButton", "GameUIManager.free_coins", (int)IncentivizedRewards.Placement.Menu);

			GameObject toasts = child(ui, "ToastManager");
			add<ToastManager>(toasts, "m_toast_resource", new ResourceID("toast"), "m_toasts", new Toast[]
			{
				add<ToastOfferwall>(child(toasts, "Offerwall")),
				add<ToastRateUs>(child(toasts, "RateUs")),
				add<ToastVideoItem>(child(toasts, "VideoItem")),
			});

			GameObject messages = child(ui, "MessageManager");
			MessageManager message_manager = add<MessageManager>(messages,
				"m_top_position", child(messages, "TopAnchor").transform,
				"m_center_position", child(messages, "Center").transform,
				"m_bottom_left_position", child(messages, "BottomLeft").transform);
			foreach (MessageManager.MessageTypes type in Enum.GetValues(typeof(MessageManager.MessageTypes)))
			{
				string field = message_field(type);
				if (field != null)
				{
					set(message_manager, field, new ResourceID(message_guid(type)));
				}
			}
		}

		/// <summary>
		/// The toast: a panel for each toast type, shown while it is ToastManager's current toast, with its button.
		/// </summary>
		static GameObject build_toast()
		{
			GameObject toast = new GameObject("Toast");
			for (ToastManager.ToastType type = ToastManager.ToastType.Offerwall; type < ToastManager.ToastType.COUNT; ++type)
			{
				GameObject panel = child(toast, type + "Toast");
				add<ValueVisibilityBinding>(panel, "m_named_value", "ToastManager.current_toast",
					"m_type", ValueBoolBinding.BoolCheckType.Number, "m_reference_value", (float)(int)type);
				if (TOAST_TEXTS[(int)type] != null)
				{
					label(panel, type + "Text", TOAST_TEXTS[(int)type]);
				}
				else
				{
					bound_label(panel, type + "Text", "Toast.Video.RewardType", "WATCH A VIDEO FOR FREE ");
				}
				button(panel, "Toast" + type, "ToastManager.click_toast", (int)type);
			}
			return toast;
		}

		/// <summary>
		/// A fly-off message: its text, scaled in by its tween, at the top for the bonuses and in the center for the others.
		/// </summary>
		static GameObject build_message(MessageManager.MessageTypes type)
		{
			GameObject message = new GameObject("Message" + type);
			add<MessageItem>(message, "m_message_type", type, "m_message_position",
				type.ToString().StartsWith("BONUS_") ? MessageManager.MessagePositions.TOP : MessageManager.MessagePositions.CENTER);
			add<TweenScale>(message, "from", Vector3.zero, "to", Vector3.one, "duration", 0.3f).enabled = false;
			label(message, "Text", type.ToString().Replace('_', ' ') + "!");
			if (type == MessageManager.MessageTypes.PUZZLE_PIECE_COLLECTED)
			{
				bound_label(message, "Detail", "flyoffs.message_text", null);
			}
			return message;
		}

		// MessageManager's serialized ResourceID of that message type, null for the types it has none for
		static string message_field(MessageManager.MessageTypes type)
		{
			string field = "m_message_" + type.ToString().ToLowerInvariant();
			return (typeof(MessageManager).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic) != null) ? field : null;
		}

		static string message_guid(MessageManager.MessageTypes type)
		{
			return "message_" + type.ToString().ToLowerInvariant();
		}

		/// <summary>
		/// The local notifications of the main menu: the next day's reminder, and a reminder when each machine's grabs
		/// have regenerated to full.
		/// </summary>
		static void build_notifications()
		{
			GameObject notifications = root("Notifications");

			Type variation_type = typeof(NotificationDay).GetNestedType("NotificationVariationData", System.Reflection.BindingFlags.NonPublic);
			Array variations = Array.CreateInstance(variation_type, 2);
			string[] bodies = { "Your prizes are waiting in the claw machine!", "Come back today for 500 free coins!" };
			for (int index = 0; index < variations.Length; ++index)
			{
				object variation = System.Activator.CreateInstance(variation_type);
				set(variation, "m_does_reward_coins", index == 1, "m_alert_body", bodies[index]);
				variations.SetValue(variation, index);
			}
			add<NotificationDay>(child(notifications, "DayNotification"), "m_random_alert_variations", variations);

			Type machine_type = typeof(NotificationMaxRegen).GetNestedType("MachineType", System.Reflection.BindingFlags.NonPublic);
			string[] machines = { "Arcade", "Space" };
			for (int machine = 0; machine < machines.Length; ++machine)
			{
				add<NotificationMaxRegen>(child(notifications, machines[machine] + "MaxRegenNotification"),
					"m_machine_type", Enum.ToObject(machine_type, machine),
					"m_random_alert_body_text", new string[] { "Your " + machines[machine] + " grabs are full: {0} grabs to play!", "{0} grabs are waiting in the " + machines[machine] + " machine!" });
			}
		}
	}
}
