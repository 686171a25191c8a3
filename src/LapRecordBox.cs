/*
 * Builds one LapRecordNode per lap under a holder transform and later writes lap times into them.
 * SetupLaps must run before SetLapTime, which indexes the list that SetupLaps builds.
 */
using UnityEngine;
using System.Collections.Generic;

public class LapRecordBox : MonoBehaviour {

    [SerializeField]
    private LapRecordNode lapRecordPrefab;
    [SerializeField]
    private Transform recordHolder;
    [SerializeField]
    private List<LapRecordNode> nodeList;

    public void SetupLaps(int numOfLaps)
    {
        if(nodeList != null)
        {
            // Destroys each node from a previous setup so repeated calls do not stack rows.
            while(nodeList.Count > 0)
            {
                Destroy(nodeList[0].gameObject);
                nodeList.RemoveAt(0);
            }
        }

        nodeList = new List<LapRecordNode>();
        for(int i = 0; i < numOfLaps; i++)
        {
            LapRecordNode newLap = Instantiate(lapRecordPrefab) as LapRecordNode;
            newLap.gameObject.SetActive(true);
            newLap.transform.SetParent(recordHolder);
            newLap.transform.localScale = Vector3.one;
            // Lap is zero-based here; the node displays it plus one.
            newLap.Lap = i;
            nodeList.Add(newLap);
        }
    }

    public void SetLapTime(int lap, int time)
    {
        if(lap > nodeList.Count)
        {
            return;
        }

        // lap is one-based, so lap 1 writes node 0.
        nodeList[lap - 1].Time = time;
    }
}
