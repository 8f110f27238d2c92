/*
 * Mirrors LogManager messages into an on-screen list. Awake subscribes onLog to LogManager.OnLog
 * and OnDestroy removes it. Each incoming Log becomes one LogPrefab instance under Container, with
 * its icon and texts tinted by the matching LogColors entry. A hard ResetMe empties Container
 * before the base reset runs.
 */
using Evdarel;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utils.Helpers;

/// <summary>
/// InGame-Log (UI)
/// </summary>
public class InGameLog : MonoListener
{
    public RectTransform Container;
    public GameObject LogPrefab;
    public UnityEvent OnLogSpawned;

    /// <summary>
    /// Entries are matched by logtype with List.Find. If no entry matches, Find yields a default
    /// LogColor whose color is (0,0,0,0), so the spawned entry is fully transparent.
    /// </summary>
    public List<LogColor> LogColors;

    [Serializable]
    public struct LogColor
    {
        public Log.LogEnum logtype;
        public Color logcolor;
    }

    public override void ResetMe(bool hardreset = false)
    {
        if (hardreset)
        {
            clear();   
        }

        base.ResetMe(hardreset);
    }

    void Awake()
    {
        LogManager.OnLog += onLog;
    }

    public void OnDestroy()
    {
        LogManager.OnLog -= onLog;
    }

    void onLog(Log l)
    {
        spawnLogOnCanvas(l);
    }

    void updateLog()
    {
        clear();

        foreach (Log log in LogManager.Logs)
        {
            spawnLogOnCanvas(log);
        }
    }

    void clear()
    {
        // Destroy is deferred to the end of the frame, so childCount and the child indices stay
        // stable while this loop runs.
        for (int i = 0; i < Container.childCount; i++)
        {
            Destroy(Container.GetChild(i).gameObject);
        }
    }

    void spawnLogOnCanvas(Log l)
    {
        GameObject go = Instantiate(LogPrefab, Vector3.zero, Quaternion.identity);
        go.transform.SetParent(Container.transform);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;

        // The prefab needs an Image as child 0, the title Text as child 1 and the content Text as
        // child 2, plus a LogEntity on its root.
        Image icon = go.transform.GetChild(0).GetComponent<Image>();
        Text title = go.transform.GetChild(1).GetComponent<Text>(); 
        Text content = go.transform.GetChild(2).GetComponent<Text>();

        Color color = LogColors.Find(lc => lc.logtype == l.LogType).logcolor;

        LogEntity le = go.GetComponent<LogEntity>();
        le.SetColor(color);

        title.text = l.Title;
        content.text = l.Content;

        icon.color = color;
        title.color = color;
        content.color = color;

        if (OnLogSpawned != null)
        {
            OnLogSpawned.Invoke();
        }
    }
}
