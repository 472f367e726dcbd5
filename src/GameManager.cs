/*
 * Persistent hub kept across scene loads. Awake creates an empty GameSave, loads save.sav from
 * persistentDataPath if present, starts an internet check, then loads scene 1, the same scene
 * ToMenu opens. It holds gold, player name, skin locks, the active skin, the next ad claim time
 * and canContinue, and owns the music and SFX sources other scripts play through. SaveGame writes
 * this state with BinaryFormatter and LoadGame restores it, matching skins by list position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class GameManager : MonoBehaviour
{
    public bool online;
    public List<GameObject> skins = new List<GameObject>();
    public GameObject activeSkin;
    public int gold;
    public string playerName;
    public bool canContinue = true;

    /// <summary>
    /// Static, so one GameSave instance is shared by every GameManager.
    /// </summary>
    static GameSave gameSave;

    public float lastScore;
    public DateTime nextAdClaim;
    public AudioSource musicSource;
    public AudioSource sfxSource;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);

        gameSave = new GameSave();

        LoadGame();
        CheckInternet();

        SceneManager.LoadScene(1);
    }

    public void ToMenu()
    {
        SceneManager.LoadScene(1);
    }

    public void RestartLevel()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void SaveGame()
    {
        List<SaveableSkin> saveableSkins = new List<SaveableSkin>();
        // Lock states are saved in skins list order; LoadGame relies on the same order to restore
        // them.
        foreach(GameObject skin in skins)
        {
            SaveableSkin saveableSkin = new SaveableSkin();
            saveableSkin.locked = skin.GetComponent<Skin>().locked;
            saveableSkins.Add(saveableSkin);
        }

        gameSave.playerName = playerName;
        gameSave.skins = saveableSkins;
        gameSave.gold = gold;
        // The skin's id is saved, but LoadGame uses it as an index into skins, so ids must equal
        // list positions.
        gameSave.equipedSkin = activeSkin.GetComponent<Skin>().id;
        gameSave.nextAdClaim = nextAdClaim;

        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + "/save.sav");
        bf.Serialize(file, gameSave);
        file.Close();
    }

    private void LoadGame()
    {
        if (File.Exists(Application.persistentDataPath + "/save.sav"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            using FileStream file = File.Open(Application.persistentDataPath + "/save.sav",
            FileMode.Open);

            gameSave = (GameSave)bf.Deserialize(file);

            int i = 0;
            // Saved entries map to skins by index; a save with more entries than skins throws an
            // out-of-range error.
            foreach (SaveableSkin saveableSkin in gameSave.skins)
            {
                skins[i].GetComponent<Skin>().locked = saveableSkin.locked;
                ++i;
            }
            playerName = gameSave.playerName;
            gold = gameSave.gold;
            nextAdClaim = gameSave.nextAdClaim;
            activeSkin = skins[gameSave.equipedSkin];
            
            file.Close();
        }
    }

    public void ResetSave()
    {
        // Does nothing when no save file exists; otherwise it zeroes gold, equips skins[0],
        // relocks every skin except id 0, deletes the file and reloads scene 1.
        if (File.Exists(Application.persistentDataPath + "/save.sav"))
        {
            gold = 0;
            activeSkin = skins[0];

            foreach (GameObject skin in skins)
            {
                if (skin.GetComponent<Skin>().id != 0)
                {
                    skin.GetComponent<Skin>().locked = true;
                }
            }

            File.Delete(Application.persistentDataPath + "/save.sav");

            SceneManager.LoadScene(1);
        }
    }

    public void PlaySFX(AudioClip clip)
    {
        sfxSource.clip = clip;
        sfxSource.PlayOneShot(clip);
    }

    public void PlayMusic(AudioClip clip)
    {
        musicSource.clip = clip;
        musicSource.Play();
    }

    public void SetMusicVolume(float value)
    {
        musicSource.volume = value;
    }

    public void SetSFXVolume(float value)
    {
        sfxSource.volume = value;
    }

    public void CheckInternet()
    {
        StartCoroutine(CheckInternetConnection());
    }

    IEnumerator CheckInternetConnection()
    {
        WWW www = new WWW("http://www.google.com");
        yield return www;

        // online is set only once the request completes; until then it keeps its previous value,
        // and any request error counts as offline.
        if(www.error != null)
        {
            online = false;
        }
        else
        {
            online = true;
        }
    }

}
