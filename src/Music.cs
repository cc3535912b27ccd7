/*
 * Plays sound effects and background music from clips loaded out of the Resources "Music" folder,
 * keyed by clip name, through the AudioSources on "Cube" and "Cube (1)". Init must run before any
 * other member. A shared muteState flag gates background playback and is reapplied to both sources
 * by Pause and at the end of WaitBG.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public class Music : MonoBehaviour
{
    private Dictionary<string, AudioClip> dic;
    private AudioSource source,BGsource;
    private bool muteState = false;
    public void Init() {
        dic = new Dictionary<string, AudioClip>();
        AudioClip[] acs = Resources.LoadAll<AudioClip>("Music");
        source = GameObject.Find("Cube").GetComponent<AudioSource>();
        BGsource = GameObject.Find("Cube (1)").GetComponent<AudioSource>();
        for (int i = 0; i < acs.Length; i++)
        {
            // Dictionary.Add throws if a second clip has the same name.
            dic.Add(acs[i].name,acs[i]);
        }
    }
    public void Play(string nickname,bool bg = false)
    {
        if (bg)
        {
            if (!muteState) {
                BGsource.clip = dic[nickname];
                BGsource.Play();
            }
        }
        else {
            // An unknown nickname throws KeyNotFoundException here.
            source.clip = dic[nickname];
            if (nickname == "新一天开始" || nickname=="魔盒亏损" || nickname=="魔盒盈利") {
                if (!muteState)
                {
                    // The background is muted for the clip's length minus half a second. For
                    // example, a 3 s clip mutes it for 2.5 s.
                    StartCoroutine(WaitBG(source.clip.length - 0.5f));
                }
            }
            source.Play();
        }
    }
    IEnumerator WaitBG(float time) {
        BGsource.mute = true;
        yield return new WaitForSeconds(time);
        BGsource.mute = muteState;
    }
    public IEnumerator RandomPlay() {
        // Range(0,2) with ints returns 0 or 1, so each track is picked half the time. After the
        // track's length the coroutine starts itself again, looping without end.
        AudioClip ac = dic[UnityEngine.Random.Range(0,2) == 1?"游戏内音乐01":"游戏内音乐02"];
        Play(ac.name, true);
        yield return new WaitForSeconds(ac.length);
        StartCoroutine(RandomPlay());
    }
    public void Pause() {
        muteState = !muteState;
        transform.Find("Stock/MusicMute").GetComponent<Image>().sprite = Resources.Load<Sprite>("Config/Icon/" + (muteState ? "关" : "开"));
        source.mute = muteState;
        BGsource.mute = muteState;
    }
}
