/*
 * Keeps a ranked list of up to ten high-score entries in memory and stores it as indented JSON,
 * AES-encrypted and Base64-encoded, in a file under the persistent data path. Load must run first,
 * since the list is null until then. It reads the file if present, keeps at most ten entries in
 * their stored order and pads with blank zero entries. AddScore asks GetRankForScore for a
 * position, inserts there, trims back to ten and writes the file through Save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

// Manages the high scores by loading and saving them
static class HighScoreManager
{
    // class data
    [Serializable]
    public class HighScoreEntry
    {
        public string Name;
        public int Score;
        public int Level;
    }

    // class data
    [Serializable]
    public class HighScoreListWrapper
    {
        public List<HighScoreEntry> Entries = new List<HighScoreEntry>();
    }

    // private fields
    private const int MAX_SCORES = 10;
    private const string FILE_NAME = "HighScores.dat";
    private static readonly byte[] Key = Encoding.UTF8.GetBytes("PLACEHOLDER_KEY1");
    private static readonly byte[] Iv = Encoding.UTF8.GetBytes("PLACEHOLDER_IV01");
    /// <summary>
    /// Kept in descending score order by where AddScore inserts, and not re-sorted after Load.
    /// </summary>
    private static List<HighScoreEntry> Scores { get; set; }
    private static string FilePath { get; set; } = Path.Combine(Application.persistentDataPath, FILE_NAME);

    // public methods
    public static int GetRankForScore(int newScore)
    {
        // Find the index where this score should be inserted
        for(int i = 0; i < Scores.Count; i++)
        {
            // The strict comparison puts a tied score below existing ones. With scores 500, 300,
            // 0, a new 300 returns 2.
            if (newScore > Scores[i].Score)
            {
                return i;
            }
        }

        // It didn't beat any, but is there room in the list?
        return Scores.Count < MAX_SCORES ? Scores.Count : -1; // 'Count' use for appending to end
    }

    public static int AddScore(string name, int newScore, int round)
    {
        int index = GetRankForScore(newScore);
        if (index >= 0)
        {
            // Insert the new score and trim the list if needed
            Scores.Insert(index, new HighScoreEntry { Name = name, Score = newScore, Level = round });
            // After Load the list holds ten entries, so an insert makes eleven and the lowest one
            // is dropped.
            if (Scores.Count > MAX_SCORES)
            {
                Scores.RemoveAt(Scores.Count - 1);
            }

            // Save updated scores
            Save();
        }

        // Returns the rank index, or -1 when the score was not added and nothing was saved.
        return index;
    }

    public static List<HighScoreEntry> GetHighScores()
    {
        // Only the list is copied. The entries are the same objects, so edits to them change the
        // stored scores.
        return new List<HighScoreEntry>(Scores);  // return copy
    }

    // internal methods
    internal static void Load()
    {
        Scores = new List<HighScoreEntry>();
        if (File.Exists(FilePath))
        {
            try
            {
                // A malformed Base64 string, failed decryption or bad JSON throws here and is
                // caught below, leaving the list empty before padding.
                HighScoreListWrapper wrapper = JsonUtility.FromJson<HighScoreListWrapper>(Decrypt(File.ReadAllText(FilePath)));
                if (wrapper != null && wrapper.Entries != null)
                {
                    Scores = wrapper.Entries;
                    if (Scores.Count > MAX_SCORES)
                    {
                        Scores = Scores.Take(MAX_SCORES).ToList();
                    }
                }
            }
            catch (Exception)
            {
                // Ignore errors (the file might be unreadable)
            }
        }

        // Pad the list with empty entries up to the maximum
        while (Scores.Count < MAX_SCORES)
        {
            Scores.Add(new HighScoreEntry { Name = "", Score = 0, Level = 0 });
        }
    }

    internal static void Save()
    {
        string json = JsonUtility.ToJson(new HighScoreListWrapper { Entries = Scores }, true);
        json = Encrypt(json);
        File.WriteAllText(FilePath, json);
    }

    // private methods
    private static string Encrypt(string plainText)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = Key;
            aes.IV = Iv;
            using (MemoryStream ms = new MemoryStream())
            using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
            {
                // Disposing the writer closes the CryptoStream, which writes the final padded
                // block. Reading ms before that would lose data.
                using (StreamWriter sw = new StreamWriter(cs))
                {
                    sw.Write(plainText);
                }
                return Convert.ToBase64String(ms.ToArray());
            }
        }
    }

    // private methods
    private static string Decrypt(string cipherText)
    {
        byte[] buffer = Convert.FromBase64String(cipherText);
        using (Aes aes = Aes.Create())
        {
            // Must use the same Key and Iv as Encrypt, or the file cannot be read back.
            aes.Key = Key;
            aes.IV = Iv;
            using (MemoryStream ms = new MemoryStream(buffer))
            using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Read))
            using (StreamReader sr = new StreamReader(cs))
            {
                return sr.ReadToEnd();
            }
        }
    }
}
