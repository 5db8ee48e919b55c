/*
 * Groups buttons into toggle sets that share one static registry, keyed first by parent transform
 * and then by group number. Each toggle joins its set in Awake and leaves it in OnDestroy. A click
 * changes On according to the toggle type and calls onClick. SetAllStatus then shows this toggle
 * as On and every sibling in the set as off. SetStatus picks which of selectObject, dSelectObject
 * or disableObject are visible from the state and the disable flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class MToggle : MonoBehaviour
{
    public enum MToggleType
    {
        MustChooseOne,
        CanDontChoose,
    }

    public MToggleType mToggleType = MToggleType.CanDontChoose;
    public object data;
    public int group;
    public int level;
    public MToggle parentToggle;
    public bool On;
    public bool OnCanClick;
    bool disable;
    public bool Disable
    {
        get { return disable; }
        set
        {
            disable = value;
            // Refreshes the visible objects at once, so the disabled look follows the flag.
            SetStatus(On);
        }
    }

    public GameObject[] selectObject;
    public GameObject[] dSelectObject;
    public GameObject[] disableObject;
    Button button;

    public static Dictionary<Transform, Dictionary<int, List<MToggle>>> toggles = new Dictionary<Transform, Dictionary<int, List<MToggle>>>();

    public Func<MToggle, bool, bool> onClick;

    // Use this for initialization
    void Awake()
    {
        button = GetComponent<Button>();
        // Parent and group are read here, and SetAllStatus and OnDestroy look the set up with
        // their current values, so keep both unchanged after Awake.
        if (!toggles.ContainsKey(transform.parent))
        {
            Dictionary<int, List<MToggle>> dic = new Dictionary<int, List<MToggle>>();
            dic.Add(group, new List<MToggle> { this });
            toggles.Add(transform.parent, dic);
        }
        else
        {
            if (!toggles[transform.parent].ContainsKey(group))
            {
                toggles[transform.parent].Add(group, new List<MToggle> { this });
            }
            else
            {
                toggles[transform.parent][group].Add(this);
            }
        }
        button.onClick.AddListener(Onclick);
    }
    void OnDestroy()
    {
        // A destroyed toggle leaves its group, so its siblings no longer reach it.
        toggles[transform.parent][group].Remove(this);
    }
    void Start()
    {
        if (On)
        {
            SetAllStatus();
        }
    }

    public void Close()
    {
        On = false;
        SetAllStatus();
    }

    void Onclick()
    {
        if (disable)
        {
            return;
        }
        if (mToggleType == MToggleType.CanDontChoose)
        {
            // Example: clicking a toggle that is On turns it Off, leaving the set with none
            // chosen.
            On = !On;
        }
        else
        {
            // A click never turns a MustChooseOne toggle Off; clicking the chosen one does nothing
            // unless OnCanClick is set, in which case the click is sent again.
            if (On && !OnCanClick)
            {
                return;
            }
            On = true;
        }

        // onClick's return value is not used, and it runs before the set's visuals update.
        if (onClick != null) onClick(this, On);
        SetAllStatus();
    }

    public void SetAllStatus()
    {
        foreach (var _toggle in toggles[transform.parent][group])
        {
            if (_toggle == this)
            {
                _toggle.SetStatus(On);
            }
            else
            {
                _toggle.SetStatus(false);
            }
        }
    }

    public void SetStatus(bool _status)
    {
        foreach (var selectG in selectObject)
        {
            // While disabled, the selected and unselected objects both hide and only disableObject
            // shows.
            selectG.SetActive(_status && !disable);
        }
        foreach (var dSelectG in dSelectObject)
        {
            dSelectG.SetActive(!_status && !disable);
        }
        foreach (var disableG in disableObject)
        {
            disableG.SetActive(disable);
        }
        On = _status;
    }

    public void SetValue(string value)
    {
        Text[] texts = GetComponentsInChildren<Text>(true);
        foreach (var text in texts)
        {
            text.text = value;
        }
    }
}
