/*
 * Talks to an HTTP leaderboard. AddScore builds a query URL signed with an MD5 of name, score and
 * code, PostScore sends it and then always refetches, and GetScores downloads text and parses it
 * into scores. Scene objects named Daily, Weekly and Alltime each hold an instance, found through
 * the static getters. downloading is true while a fetch runs, so callers can wait before reading
 * scores.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System;
using UnityEngine;
using UnityEngine.UI;

public class CustomHighscores : MonoBehaviour
{

    public string getURL;
    public string postURL;
    public bool downloading;
    private string highscores = "";
    private string code = "YOUR_SCORE_SECRET";
    private bool connecting = false;
    private bool hasConnected = false;
    public List<CustomScore> scores;

    public struct CustomScore
    {
        public string playerID;
        public int score;
        public int skin;
        public string playerName;
    }

    /// <summary>
    /// Logs an error and returns null when no object named Daily exists, so callers must check the
    /// result.
    /// </summary>
    public static CustomHighscores GetDailyLeaderboard()
    {

        GameObject go = GameObject.Find("Daily");
        if (go == null)
        {
            Debug.LogError("Could not find dreamloPrefab in the scene.");
            return null;
        }

        return go.GetComponent<CustomHighscores>();
    }
    public static CustomHighscores GetWeeklyLeaderboard()
    {

        GameObject go = GameObject.Find("Weekly");
        if (go == null)
        {
            Debug.LogError("Could not find dreamloPrefab in the scene.");
            return null;
        }

        return go.GetComponent<CustomHighscores>();
    }
    public static CustomHighscores GetAlltimeLeaderboard()
    {

        GameObject go = GameObject.Find("Alltime");
        if (go == null)
        {
            Debug.LogError("Could not find dreamloPrefab in the scene.");
            return null;
        }

        return go.GetComponent<CustomHighscores>();
    }

    public void LoadScores()
    {
        StartCoroutine(GetScores());
    }
    void Start()
    {

    }

    void Update()
    {

    }

    public void TestScorePort()
    {
        AddScore("tomasTest", 23, 3, "TomasN");
        Debug.Log("score sent");
    }

    public void AddScore(string id, int totalScore, int skin, string name)
    {
        //make the hash.
        string hashString = Md5Sum(name + totalScore + code);

        // id and name are URL-escaped while score and skin are integers appended as-is; postURL
        // must already end where a query can continue, such as after "?".
        string newURL = postURL + "id=" + UnityEngine.Networking.UnityWebRequest.EscapeURL(id) + "&score=" + totalScore + "&skin=" + skin + "&name=" + UnityEngine.Networking.UnityWebRequest.EscapeURL(name) + "&hash=" + hashString;

        //this actually adds the highscore. Everything above was just to build the URL to call.
        StartCoroutine(PostScore(newURL));
    }

    IEnumerator PostScore(string urlToPost)
    {
        UnityEngine.Networking.UnityWebRequest hs_post = new UnityEngine.Networking.UnityWebRequest("http://www." + urlToPost);
        hs_post.chunkedTransfer = false;

        yield return hs_post.SendWebRequest();

        if (hs_post.error != null)
        {
            print("There was an error posting the high score: " + hs_post.error);
        }
        hs_post.Dispose();

        // The refetch runs whether or not the post failed.
        StartCoroutine(GetScores());

    }

    IEnumerator GetScores()
    {
        downloading = true;

        UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Get("http://www." + getURL);
        yield return www.SendWebRequest();

        if (www.error != null)
        {
            Debug.Log("Failed to download highscore" + www.error);
        }
        else
        {
            highscores = www.downloadHandler.text;
            StringToList();
        }
        www.Dispose();

        downloading = false;
    }

    private void StringToList()
    {
        // Entries are split on '#' and fields on '|' as id|score|skin|name, with empty entries
        // dropped; e.g. "a|10|2|Bo#b|5" gives two entries, the second with skin 0 and a null name.
        string[] data = highscores.Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);

        // Each successful download replaces the list rather than appending to it.
        scores = new List<CustomScore>();

        foreach (string line in data)
        {
            string[] items = line.Split('|');

            CustomScore scoreEntry = new CustomScore();

            scoreEntry.playerID = items[0];

            if (items.Length > 1)
            {
                scoreEntry.score = CheckInt(items[1]);
            }

            if (items.Length > 2)
            {
                scoreEntry.skin = CheckInt(items[2]);
            }

            if (items.Length > 3)
            {
                scoreEntry.playerName = items[3];
            }

            scores.Add(scoreEntry);
        }
    }

    private int CheckInt(string s)
    {
        int result = 0;

        // A field that isn't a valid integer becomes 0, since TryParse writes 0 on failure.
        Int32.TryParse(s, out result);

        return result;
    }

    public string Md5Sum(string strToEncrypt)
    {
        System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        // hash bytes
        MD5CryptoServiceProvider md5 =
        new MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        // Convert the hash bytes to a string (base 16)
        string hashString = "";

        for (int i = 0; i < hashBytes.Length; i++)
        {
            // Each byte becomes two lowercase hex digits, with PadLeft turning e.g. 0x0a into
            // "0a", so 16 bytes give 32 characters.
            hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        return hashString.PadLeft(32, '0');
    }
}
