/*
 * Shows one attendance-reward slot: InitData fetches the reward for a day, shows the matching
 * coin, cash or box visual and writes the day caption, OnEnable replays that setup once a day is
 * stored, and SetStam toggles the stamp overlays.
 */
using UnityEngine;

public class AttendanceItem : MonoBehaviour
{
    public GameObject           m_Coin;
    public UILabel              m_CoinLabel;

    public GameObject           m_Cash;
    public UILabel              m_CashLabel;

    public GameObject           m_Box;
    public Transform            m_BoxRoot;
    public UILocalize          m_BoxPoName;

    public GameObject           StampOK;
    public GameObject           StampNo;

    public UILabel              m_DayLabel;

    /// <summary>
    /// -1 means InitData has not run yet, so OnEnable does nothing until a day is stored.
    /// </summary>
    int                         m_day = -1;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnEnable()
    {
        if(m_day == -1)
        {
            return;
        }

        // Each re-enable rebuilds the slot from the stored day.
        InitData(m_day);
    }

    public void InitData(int day)
    {
        m_day = day;
        STRUCT_ATTENDANCE attendance = DataManager.Inst().GetAttendance(day);
        // attendance.type 1 is coin, 2 is cash and 3 is box; any other value leaves all three
        // visuals as they were, though the day label is still written. For coin and cash, cnt is
        // an amount shown with group separators, e.g. 12000 becomes "12,000" under an English
        // culture.
        if( attendance.type == 1 )
        {
            m_Coin.SetActive(true);
            m_Cash.SetActive(false);
            m_Box.SetActive(false);
            m_CoinLabel.text = attendance.cnt.ToString("n0");
        }
        else if( attendance.type == 2 )
        {
            m_Coin.SetActive(false);
            m_Cash.SetActive(true);
            m_Box.SetActive(false);
            m_CashLabel.text = attendance.cnt.ToString("n0");
        }
        else if( attendance.type == 3 )
        {
            m_Coin.SetActive(false);
            m_Cash.SetActive(false);
            m_Box.SetActive(true);
            // For boxes, cnt is an index into both FN.BOX_Obj_NAME and FN.BOX_SPRITE_NAME.
            GameObject obj = ResourcesManager.Load(FN.BOX_Obj_NAME[attendance.cnt]);
            // Any box left under m_BoxRoot by an earlier call is removed before a new instance is added.
            for (int i = m_BoxRoot.childCount - 1; i >= 0; i--)
                FN.DestroyObject(m_BoxRoot.GetChild(i).gameObject);
            GameObject box = FN.CreateGameObject(m_BoxRoot, obj, Vector3.zero, Vector3.zero, false);
        
            if( box != null )
            {
                Animator animator = box.GetComponent<Animator>();
                animator.Play("box_icon");
            }
            m_BoxPoName.key = FN.BOX_SPRITE_NAME[attendance.cnt];
            // Broadcasting OnLocalize makes the label reread its text for the new key at once.
            m_BoxPoName.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
        }
        
        // Days 100 and 101 use the serial-day caption filled with 5 and 10; every other day prints
        // its own number.
        if( day == 100 )
            m_DayLabel.text =string.Format(Localization.Get("event_popup_attend_Serialday"), 5);
        else if( day == 101 )
            m_DayLabel.text =string.Format(Localization.Get("event_popup_attend_Serialday"), 10);
        else
            m_DayLabel.text = string.Format(Localization.Get("event_popup_attend_day"), day);

    }

    /// <summary>
    /// Type 0 hides both stamps, 1 shows only OK and 2 shows only No; other values leave the stamps
    /// unchanged.
    /// </summary>
    public void SetStam( int type )
    {
        // type // 0 : Nothing// 1 : OK// 2 : No
        if( type == 0 )
        {
            StampOK.SetActive(false);
            StampNo.SetActive(false);
        }
        else if( type == 1 )
        {
            StampOK.SetActive(true);
            StampNo.SetActive(false);    
        }
        else if( type == 2 )
        {
            StampOK.SetActive(false);
            StampNo.SetActive(true);    
        }
    }
}
