// After the start-up chain: what the title state does (log a returning player in with the saved credential, or sign a
// new one up as NewPlayerGroupAction does: a name, an avatar and a start pack from the game's beginning data), then
// PreMainLoadingAction's server loads (events and their progress, the daily bonus, the mail) in its order.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerStart : PreMainLoadingAction
{
    /// <summary>PreMainLoadingAction's steps from the events on; the earlier steps show the car room and the menu
    /// panels, whose prefabs are scene data.</summary>
    public void RunServerLoads(Action done) { pageLoading(3, done, null); }

    static bool Wait(Func<Action<bool>, bool> start, int maxFrames = 5000)
    {
        bool? result = null;
        start(ok => result = ok);
        PlayerLoop.RunUntil(() => result.HasValue, maxFrames);
        return result == true;
    }

    /// <summary>Logs in with the saved credential, or signs a new player up; true when the player is in.</summary>
    public static bool SignUpOrLogIn(Action<string> report)
    {
        if (GameLocalSaveManager.HasPlayerCredential())
        {
            report("log-in with the saved credential");
            return Wait(done => { PlayerAPIHandler.Login(done); return true; });
        }
        Dictionary<string, object> beginning = null;
        GameDataManager.GetBeginningData(data => beginning = data);
        string avatar = (string)((List<object>)beginning["avatar"])[0];
        string pack = (string)((Dictionary<string, object>)((List<object>)beginning["startPack"])[0])["packId"];
        report("sign-up: avatar " + avatar + ", start pack " + pack);
        return Wait(done => { PlayerAPIHandler.Signup("Player", avatar, pack, done); return true; });
    }

    /// <summary>The pre-main loads; true when the chain has run to its end, the mail the last of them.</summary>
    public static bool PreMainLoads()
    {
        bool done = false;
        new PlayerStart().RunServerLoads(() => done = true);
        PlayerLoop.RunUntil(() => done, 5000);
        return done;
    }
}
