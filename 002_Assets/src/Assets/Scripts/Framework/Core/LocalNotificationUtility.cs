using System;
using System.Collections.Generic;
using Daldatra;

// Stand-in behind the device's local notifications: scheduled notifications are kept in a list.
public static class LocalNotificationUtility
{
	public class Notification
	{
		public int id;
		public string message;
		public DateTime fireDate;
	}

	private const int STAMINA_ID = 1;
	private const int STAMINA_RECOVER_SECONDS = 300;

	public static readonly List<Notification> Scheduled = new List<Notification>();

	// A notice for when the missing stamina has come back.
	public static void SetStaminaNotification(int missingStamina)
	{
		RemoveStaminaNotification();
		if (missingStamina <= 0) return;
		Scheduled.Add(new Notification
		{
			id = STAMINA_ID,
			message = Localization.getText("text_stamina_full"),
			fireDate = DateTime.Now.AddSeconds(missingStamina * STAMINA_RECOVER_SECONDS),
		});
	}

	public static void RemoveStaminaNotification()
	{
		Scheduled.RemoveAll(n => n.id == STAMINA_ID);
	}
}
