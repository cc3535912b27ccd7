/*
 * Drives the title screen. Start shows only the Start panel, initialises Music and hands it to the
 * ViewStock on Stock, shows a random quote, and wires the two entry buttons to EnterGame.
 * EnterGame either resumes from the string stored under the "SaveGame" PlayerPrefs key, or opens
 * role selection. In role selection, the role buttons record a choice that the StartGame button
 * maps to a Job before calling ViewStock.StartGame with the game panels switched on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StartGame : MonoBehaviour
{
    private void Start() {
        transform.Find("Start").gameObject.SetActive(true);
        transform.Find("SelectRole").gameObject.SetActive(false);
        transform.Find("Stock").gameObject.SetActive(false);
        transform.Find("Box").gameObject.SetActive(false);
        transform.Find("BG").gameObject.SetActive(false);
        transform.Find("Stock/Tip").gameObject.SetActive(true);
        ViewStock vs = transform.Find("Stock").GetComponent<ViewStock>();
        // Music is assigned and initialised before the first Play, since Init fills the clip table
        // and finds the AudioSources that Play uses.
        vs.music = GetComponent<Music>();
        vs.music.Init();
        vs.music.Play("开屏音乐-金钱", true);
        transform.Find("Stock/MusicMute").GetComponent<Button>().onClick.AddListener(vs.music.Pause);
        List<string> list = new List<string>() {
            "当你在凝视深渊的时候，深渊也正在凝视你。",
            "其实人跟树是一样的，越是向往高处的阳光，它的根就越要伸向黑暗的地底。",
            "由于爱所做出的事，总发生在善恶的彼岸。",
            "谁终将声震人间，必长久深自缄默；谁终将点燃闪电，必长久如云漂泊。",
            "那些没有消灭你的东西，会使你变得更强壮。",
            "你遭受了痛苦，你也不要向人诉说，以求同情，因为一个有独特性的人，连他的痛苦都是独特的，深刻的，不易被人了解。"
        };
        // Range with int arguments excludes the upper bound, so any index from 0 to Count-1 can be
        // chosen.
        vs.UseText(transform.Find("Start/Text").GetComponent<Text>(), list[UnityEngine.Random.Range(0,list.Count)]);
        transform.Find("Start/Re").GetComponent<Button>().onClick.AddListener(()=> {
            EnterGame(vs, false);
        });
        transform.Find("Start/Button").GetComponent<Button>().onClick.AddListener(() =>
        {
            EnterGame(vs, true);
        });
    }
    private void EnterGame(ViewStock vs,bool save) {
        string str = string.Empty;
        // float.Parse reads the version with the current culture. A version of "1.1" is below 1.2
        // and disables resuming, while one with two dots, such as "1.2.3", throws.
        float v = float.Parse(Application.version);
        if (v < 1.2f) {
            save = false;
        }
        if (save)
        {
            str = PlayerPrefs.GetString("SaveGame");
            transform.Find("Start").gameObject.SetActive(false);
            transform.Find("SelectRole").gameObject.SetActive(false);
            // A missing or empty save clears save, so control falls through to role selection,
            // which is then shown because SelectRole is set active to !save.
            if (string.IsNullOrEmpty(str))
            {
                save = false;
            }
            else {
                transform.Find("BG").gameObject.SetActive(true);
                transform.Find("Box").gameObject.SetActive(true);
                transform.Find("Stock").gameObject.SetActive(true);
                // Resuming passes Job.Director and returns before any role-selection listeners are
                // attached.
                vs.StartGame(str, save,Job.Director);
                return;
            }
        }

        vs.music.Play("UI操作按键音", false);
        transform.Find("Start").gameObject.SetActive(false);
        transform.Find("SelectRole").gameObject.SetActive(!save);
        Transform selectionObj = transform.Find("SelectRole/Role2/Selection");
        // The listeners below capture job, and it stays 0 until a role is clicked.
        int job = 0;//1.学生 2.总监 3.经理
        transform.Find("SelectRole/Role1").GetComponent<Button>().onClick.AddListener(() =>
        {
            vs.music.Play("UI操作按键音", false);
            // The single Selection marker is moved under the clicked role and centred.
            // SetAsFirstSibling makes it draw behind that role's other children.
            selectionObj.parent = transform.Find("SelectRole/Role1");
            selectionObj.transform.localPosition = Vector2.zero;
            selectionObj.SetAsFirstSibling();
            job = 1;
        });
        transform.Find("SelectRole/Role2").GetComponent<Button>().onClick.AddListener(() =>
        {
            vs.music.Play("UI操作按键音", false);
            selectionObj.parent = transform.Find("SelectRole/Role2");
            selectionObj.transform.localPosition = Vector2.zero;
            selectionObj.SetAsFirstSibling();
            job = 2;
        });
        transform.Find("SelectRole/Role3").GetComponent<Button>().onClick.AddListener(() =>
        {
            vs.music.Play("UI操作按键音", false);
            selectionObj.parent = transform.Find("SelectRole/Role3");
            selectionObj.transform.localPosition = Vector2.zero;
            selectionObj.SetAsFirstSibling();
            job = 3;
        });
        transform.Find("SelectRole/StartGame").GetComponent<Button>().onClick.AddListener(() =>
        {
            vs.music.Play("UI操作按键音", false);
            transform.Find("SelectRole").gameObject.SetActive(false);
            transform.Find("BG").gameObject.SetActive(true);
            transform.Find("Box").gameObject.SetActive(true);
            transform.Find("Stock").gameObject.SetActive(true);
            // If no role was clicked, job is 0, Director is used and RoleHead keeps its current
            // sprite. This matches Role2, under which the marker starts.
            Job j = Job.Director;
            transform.Find("Stock/RolePanel/AddressImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("Config/Icon/Address1");
            if (job == 1)
            {
                j = Job.Graduate;
                transform.Find("Stock/RolePanel/BG/RoleHead").GetComponent<Image>().sprite = Resources.Load<Sprite>("Config/Icon/Role1");
            }
            else if (job == 2)
            {
                j = Job.Director;
                transform.Find("Stock/RolePanel/BG/RoleHead").GetComponent<Image>().sprite = Resources.Load<Sprite>("Config/Icon/Role2");
            }
            else if (job == 3)
            {
                j = Job.Manager;
                transform.Find("Stock/RolePanel/BG/RoleHead").GetComponent<Image>().sprite = Resources.Load<Sprite>("Config/Icon/Role3");
            }
            // On this path save is always false and str is null or empty.
            vs.StartGame(str, save, j);
        });
    }
}
