/*
 * SpawnEvent holds the hooks for a spawn stage. It shares a creature table with its HP signal,
 * starts timed signals as coroutines on itself, and, on destroy, calls the destroy signal, kills
 * the spawners under killAllOnDestroy, restores the camera and activates the next Spawner.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Fensanix;

namespace Torvaria
{
[System.Serializable]
public class SpawnEvent : MonoBehaviour
{
    public enum EventType
    {
        /// <summary>
        /// Single-bit values, so types can be combined as flags.
        /// </summary>
        DestroyEvent = (1 << 0),
        HpEvent = (1 << 1),
        TimeEvent = (1 << 2)
    };

    public EventType Type;
    public Extension.ExtensionFunction signalOnDestroy;
    public HpPersentSpawnEvent signalOnHp;
    public TimeSpawnEvent[] signalsOnTime;
    public Spawner nextSpawner;
    public FollowTargetCameraModifier ftcModifier;
    public GameObject killAllOnDestroy;

    private Hashtable Creatures = new Hashtable();

    void OnEnable()
    {
        // Creates the HP signal over the current table only when none is assigned.
        if (signalOnHp == null) signalOnHp = new HpPersentSpawnEvent(Creatures);
    }

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        
    }

    /// <summary>
    /// Starts one countdown coroutine per time signal, all running on this component.
    /// </summary>
    public void CheckTimeTrigger()
    {
        foreach( var signal in signalsOnTime)
            signal.Check(this);
    }

    private void KillAll()
    {
        if (killAllOnDestroy == null) return;

        ANSpawner[] spawners = killAllOnDestroy.GetComponentsInChildren<ANSpawner>();
        foreach (var item in spawners)
        {
            item.KillThemAll();
        }
    }

    /// <summary>
    /// Order: destroy signal, kill spawners, restore the camera, activate the next spawner.
    /// </summary>
    public void SendSignalOnDestroy()
    {
        signalOnDestroy.Call();
        KillAll();
        if (ftcModifier != null) ftcModifier.SetOrgData();
        if (nextSpawner != null) nextSpawner.gameObject.SetActive(true);
    }

    public IEnumerator CoroutineInactiveGameObject(float _delay)
    {
        yield return new WaitForSeconds(_delay);
        gameObject.SetActive(false); 
    }

    /// <summary>
    /// Extension에서 호출됨
    /// </summary>
    public void SetCreatures(Hashtable ht)
    {
        // The HP signal is kept on the same table.
        Creatures = ht;
        if (signalOnHp != null) signalOnHp.SetCreatures(ht);
    }


}

/// <summary>
/// Counts down timeTrigger seconds with Time.deltaTime, then calls Signal once.
/// </summary>
[System.Serializable]
public class TimeSpawnEvent {
    public float timeTrigger;
    public FCHelperEX Signal;
    private float countDown;

    /// <summary>
    /// After this, a check ends at once because timeTrigger is 0.
    /// </summary>
    public void Init() {
        timeTrigger = 0f;
        Signal.functions = null;
    }

    private IEnumerator CoroutineUpdateTimeTrigger() {
        if (timeTrigger <= 0f) yield break;

        countDown = timeTrigger;
        while (countDown > 0f) {
            yield return null;
            countDown -= Time.deltaTime;
        }

        Signal.Call();
    }

    public void Check(MonoBehaviour _mb) {
        _mb.StartCoroutine( CoroutineUpdateTimeTrigger() );
    }
    /// <summary>
    /// Extends only a countdown still running; once it reaches 0 or below, calls do nothing.
    /// </summary>
    public void AddDelay(float _time) {
        if(countDown <= 0f) return;
        countDown += _time;
    }


}
}
