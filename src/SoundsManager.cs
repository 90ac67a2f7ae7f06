/*
 * Plays sound effects by SFX_TYPE through a table built from sfxClips, and skips them while muted.
 * The mute flag lives in PlayerPrefs and is pushed to audioSources whenever Mute is read.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SoundsManager : MonoBehaviour
{
    static SoundsManager instance;

    [SerializeField]
    AudioSource[] audioSources;

    [SerializeField]
    AudioClip[] sfxClips;

    Dictionary<int, AudioClip> clips = new Dictionary<int, AudioClip>();

    public bool Mute
    {
        get
        {
            var muted = PlayerPrefs.GetInt("Mute") == 1;
            foreach (var source in audioSources)
            {
                // Reading Mute applies it, while the setter only stores it, so the sources update
                // on the next read, such as the next PlayOneShot.
                source.mute = muted;
            }
           
            return muted;
        }

        set
        {
            PlayerPrefs.SetInt("Mute", Convert.ToInt32(value));
        }
    }

    public static SoundsManager Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType<SoundsManager>();
            }

            return instance;
        }
    }

    void Awake()
    {
        instance = this;
        Initialize();
    }

    void Initialize()
    {

        for (var i = 0; i < sfxClips.Length; i++)
        {
            // Keys are array positions, so SFX_TYPE values must follow the order of sfxClips or
            // the lookup throws.
            clips[i] = sfxClips[i];
        }

    }

    public void PlayOneShot(SFX_TYPE clipType)
    {
        if (Mute)
        {
            return;
        }
        // The clip plays at the main camera's position.
        AudioSource.PlayClipAtPoint(clips[(int)clipType], Camera.main.transform.position);
    }
}
