/*
 * Fills the scene with maxCountOfHuman random human prefabs at random points of the
 * HumanRoadPositions path on the same object. Afterwards it respawns one human each time a
 * StartTiming request is reviveTime seconds old. Requests are served oldest first, at most one per
 * frame. StartTiming must not run before Start, which creates the queue.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Serialization;

public class HumanRevive : MonoBehaviour {
    public GameObject[] itemPrefabs;
    public float reviveTime;
    public int maxCountOfHuman;
    protected int countOfHuman;

    protected Queue<float> timerQueue;

    private Transform[] humanBornPositions;
    void Start ()
    {
        timerQueue = new Queue<float>();
        humanBornPositions = gameObject.GetComponent<HumanRoadPositions>().humanRoadPointsPositions;
        countOfHuman = 0;

        // Creates exactly maxCountOfHuman humans; respawns do not change countOfHuman afterwards.
        while(countOfHuman < maxCountOfHuman)
        {
            CreateHuman();
            countOfHuman++;
        }
	}
	
	void Update ()
    {
	    if(timerQueue.Count > 0)
        {
            // Checking only the oldest request is enough, because requests are queued in time
            // order.
            if(Time.time - timerQueue.Peek() >= reviveTime)
            {
                CreateHuman();
                timerQueue.Dequeue();
            }
        }
	}

    public void StartTiming()
    {
        timerQueue.Enqueue(Time.time);
    }

    private void CreateHuman()
    {
        // Integer Random.Range excludes its upper bound, so both indices stay inside their arrays.
        var id = Random.Range(0, itemPrefabs.Length);
        var posId = Random.Range(0, humanBornPositions.Length);
        var newHuman = GameObject.Instantiate(itemPrefabs[id], humanBornPositions[posId].position, Quaternion.identity);
        var itemInfo = newHuman.GetComponentInChildren<RevivableItemInfo>();
        if (posId + 1 < humanBornPositions.Length) //暂时不采用随机位置，而是在队列中按顺序排放
        {
            // The human heads for the point after the one it spawned on; e.g. with 5 points,
            // spawning at 4 wraps to 0.
            itemInfo.theNextRoadPointIndex = posId + 1;
        }
        else
        {
            itemInfo.theNextRoadPointIndex = 0;
        }
    }
}
