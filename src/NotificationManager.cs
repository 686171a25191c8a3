/*
 * Wraps an Android Java notification plugin in a singleton: Awake obtains the plugin instance, and
 * the static methods forward to it, so they work only after Awake has run.
 */
using UnityEngine;
using Twitchy;

public class NotificationManager : TwitchySingleton<NotificationManager> {

	/// <summary>
	/// Numbering starts at 1: Stamina is 1, PVCTicket 2, EventKey 3.
	/// </summary>
	public enum NotificationNoEnum{
		Stamina = 1,
		PVCTicket,
		EventKey,
	}
	protected AndroidJavaObject _plugin;
		

	/// <summary>
	/// Passes the number, title, message and delay in seconds unchanged to the plugin's
	/// AcceptSendNotificationRequest.
	/// </summary>
	protected void sendNotification (int _notificationNo, string _title, string _msg, int _secondsFromNow){
		_plugin.Call("AcceptSendNotificationRequest",_notificationNo, _title, _msg, _secondsFromNow);
	}
	
	protected void stopNotifications (){
		_plugin.Call("AcceptCancelAllPendingNotificationRequest");
	}

	protected void askLocalNotificationPermission()
	{
	}


	
	void Awake() {
		EstablishTwitchySingleton(this);
		// Create an instance of the NotificationPlugin class.
		using (AndroidJavaClass notificationPluginClass = new AndroidJavaClass("com.twitchy.notification.NotificationPlugin"))
		{
			_plugin = notificationPluginClass.CallStatic<AndroidJavaObject>("Instance");
		}
		// Runs after _plugin is set; the instance method it reaches has an empty body.
		AskLocalNotificationPermission();
	}

	public static void SendNotification(int notificationNo, string title, string msg, int secondsFromNow) {
		instance.sendNotification(notificationNo, title, msg, secondsFromNow);
	}
	
	public static void StopNotifications () {
		instance.stopNotifications();
	}

	public static void AskLocalNotificationPermission()
	{
		instance.askLocalNotificationPermission();
	}
	
	
}
