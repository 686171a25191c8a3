using System.Collections.Generic;
using Twitchy.Localization;

/// <summary>
/// Event API handler.
/// </summary>
public static class EventAPIHandler
{
	/// <summary>
	/// Load current story progress.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void LoadStoryProgress(System.Action callback)
	{
		// The outcome is ignored; callback runs after every reply, success or failure, and there
		// is no retry popup.
		ServerCommManager.GetProgress("stage", (_isSuccess, _data) => {
			callback();
		});	
	}
	
	/// <summary>
	/// Load user's progress of current story events.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void LoadCurrentEventsProgress(System.Action<bool> callback)
	{
		// A null list means no event is active yet. An empty list is not treated the same way and
		// still sends a request with no ids.
		List<string> _Ids = GameDataManager.StageDataManager.GetCurrentEventIds();
		if(_Ids == null)
		{
			// No current event active, i.e still in prep state
			callback(false);
		}
		else
		{
			// Builds a comma-separated query. For ids "a" and "b" this gives "events?q=a,b", with
			// no trailing comma.
			string _param = "events?q=";
			for(int i=0;i<_Ids.Count; i++)
			{
				_param += _Ids[i];
				if(i != _Ids.Count - 1)
				{
					_param += ",";
				}
			}

			ServerCommManager.GetProgress(_param, (_isSuccess, _data) => {
				if(_isSuccess)
				{
					GameDataManager.PlayerDataManager.UpdataAllEventProgress((Dictionary<string, object>)_data["data"]);
					callback(true);
				}
				else 
				{
					PopupPanel _popup = PopupController.AddConfirmPopup(" ", TwitchyDynamicLocalizer.Get("CONNECT_ERROR"), TwitchyDynamicLocalizer.Get("RETRY"), TwitchyDynamicLocalizer.Get("CANCEL"));
					// On Retry, the whole method runs again, so the event ids are read again
					// instead of reusing this query.
					_popup.onResponded = (PopupPanel.ResponseEnum _response) => {
						if(_response == PopupPanel.ResponseEnum.Yes)
						{
							LoadCurrentEventsProgress(callback);
						}
						else 
						{
							callback(false);
						}
					};
				}
			});
		}

	}

	/// <summary>
	/// Loads the activity progress.
	/// </summary>
	/// <param name="eventId">Event identifier.</param>
	/// <param name="callback">Callback.</param>
	public static void LoadActivityProgress(string eventId, System.Action callback)
	{
		// Like LoadStoryProgress, callback runs whether or not the call succeeded.
		ServerCommManager.GetProgress("events/" + eventId, (_isSuccess, _data) => {
			callback();
		});	
	}

	/// <summary>
	/// Loads the story events.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void LoadStoryEvents(System.Action<bool> callback)
	{
		ServerCommManager.GetEvent("/story", (_isSuccess, _data) => {
			HandleLoadEvents(_isSuccess, _data, callback, delegate {
				LoadStoryEvents(callback);
			});
		});
	}

	/// <summary>
	/// Loads the pvp event.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void LoadPvpEvents(System.Action<bool> callback)
	{
		ServerCommManager.GetEvent("/pvp", (_isSuccess, _data) => {
			HandleLoadEvents(_isSuccess, _data, callback, delegate {
				LoadPvpEvents(callback);
			});
		});
	}

	/// <summary>
	/// Loads the draw events.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void LoadDrawEvents(System.Action<bool> callback)
	{
		ServerCommManager.GetEvent("/draw", (_isSuccess, _data) => {
			TwitchyDebug.UpdateDictionary ("GetEvent Drwa", _data);
			HandleLoadEvents(_isSuccess, _data, callback, delegate {
				LoadDrawEvents(callback);
			});
		});
	}

	/// <summary>
	/// Loads the activity events.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void LoadActivityEvents(System.Action<bool> callback)
	{
		ServerCommManager.GetEvent("/race", (_isSuccess, _data) => {
			if(_isSuccess)
			{
				// Old race activations are cleared only after a successful reply, so a failed call
				// leaves the earlier state as it was.
				GameDataManager.StageDataManager.ClearActivityActivation();
			}
			HandleLoadEvents(_isSuccess, _data, callback, delegate {
				LoadActivityEvents(callback);
			});
		});
	}

	/// <summary>
	/// Loads all events.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void LoadAllEvents(System.Action<bool> callback)
	{
		// An empty path asks for every event type in one call, and HandleLoadEvents sorts them by
		// their "type" field.
		ServerCommManager.GetEvent(string.Empty, (_isSuccess, _data) => {
			HandleLoadEvents(_isSuccess, _data, callback, delegate {
				LoadAllEvents(callback);
			});
		});
	}

	/// <summary>
	/// Handles the load events.
	/// </summary>
	/// <param name="_isSuccess">If set to <c>true</c> _is success.</param>
	/// <param name="_returnData">Data.</param>
	/// <param name="_callback">Callback.</param>
	/// <param name="_retryCallback">Retry callback.</param>
	static void HandleLoadEvents(bool _isSuccess, Dictionary<string, object> _returnData, System.Action<bool> _callback, System.Action _retryCallback)
	{
		TwitchyDebug.UpdateDictionary("HandleLoadEvents", _returnData);
		if(_isSuccess)
		{
			// On success, "data" must be a list of dictionaries, each with a string "type";
			// otherwise the casts throw.
			List<object> _eventList = (List<object>)_returnData["data"];
			foreach(object _event in _eventList)
			{
				Dictionary<string, object> _eventStageData = (Dictionary<string, object>)_event;
				string _eventType = (string)_eventStageData["type"];
				// Story and race entries both go to the stage manager. Types not listed here are
				// skipped without any error.
				if(_eventType == "story")
				{
					GameDataManager.StageDataManager.UpdateStageActivation(_eventStageData);
				}
				else if(_eventType == "race")
				{
					GameDataManager.StageDataManager.UpdateStageActivation(_eventStageData);
				}
				else if(_eventType == "draw")
				{
					GameDataManager.StoreDataManager.UpdateDrawActivation(_eventStageData);
				}
				else if(_eventType == "pvp")
				{
					GameDataManager.PvpDataManager.UpdatePvpActivation(_eventStageData);
				}
			}

			_callback(true);
		}
		else
		{
			PopupPanel _popup = PopupController.AddConfirmPopup(" ", TwitchyDynamicLocalizer.Get("LOAD_STAGE_FAIL"), TwitchyDynamicLocalizer.Get("RETRY"), TwitchyDynamicLocalizer.Get("CANCEL"));
			// Retry calls the caller's own loader again, so each Retry tap starts a fresh request
			// and may open a new popup.
			_popup.onResponded = (PopupPanel.ResponseEnum _response) => {
				if(_response == PopupPanel.ResponseEnum.Yes)
				{
					_retryCallback();
				}
				else 
				{
					_callback(false);
				}
			};
		}
	}
}
