/*
 * Stores one category's answer lists as an asset and mirrors them to
 * persistentDataPath/dataName.json with JsonUtility, keeping the answer count in PlayerPrefs as
 * well. Each answer goes through PlacePersonToFront, which saves immediately. LoadData restores
 * both stores, with PlayerPrefs winning for the count.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.IO;

[CreateAssetMenu(menuName = "ScriptableObjects/SavedData")]
public class SavedData : ScriptableObject
{
    public string dataName = "SavedData";
    public List<Person> hearts = new List<Person>();
    public List<Person> heartBrokes = new List<Person>();
    public List<Person> persons;
    public int totalAnswered;

    /* Main feature for choosing waifus and husbando */
    public void PlacePersonToFront(Person person)
    {
        // Moves the person to index 0 and keeps the others in order, so [A, B, C] with C gives [C,
        // A, B]; a person not yet listed is simply prepended.
        List<Person> newList = new List<Person>();

        newList.Add(person);
        persons.Remove(person);
        newList.AddRange(persons);

        persons = newList;
        ++totalAnswered;
        SaveData();
    }
    /* Saved data custom for Waifus and Husbando */
    public void PlacePersonToFront(Person person, bool isHeart)
    {
        if (isHeart)
        {
            hearts.Add(person);
        }
        else
        {
            heartBrokes.Add(person);
        }
        // The person is added to hearts or heartBrokes before the move, so the single save below
        // writes both changes.
        PlacePersonToFront(person);
    }

    /* Save JSON file */
    public void SaveData()
    {
        string dataPath = Application.persistentDataPath + "/" + dataName + ".json";
        string json = JsonUtility.ToJson(this);

        File.WriteAllText(dataPath, json);

        PlayerPrefs.SetInt(dataName + "Answered", totalAnswered);
        PlayerPrefs.Save();
    }

    /* Load JSON file */
    public void LoadData()
    {
        string dataPath = Application.persistentDataPath + "/" + dataName + ".json";

        Debug.Log("Trying to load " + dataName + " from: " + dataPath);

        // If no file exists, the asset keeps whatever lists it already holds.
        if (File.Exists(dataPath))
        {
            SavedData loadedData = CreateInstance<SavedData>();
            string json = File.ReadAllText(dataPath);
            // Loading into a fresh instance leaves this asset's dataName untouched, because only
            // the three lists and the count are copied back.
            JsonUtility.FromJsonOverwrite(json, loadedData);

            persons = loadedData.persons;
            hearts = loadedData.hearts;
            heartBrokes = loadedData.heartBrokes;
            totalAnswered = loadedData.totalAnswered;
            if(PlayerPrefs.HasKey(dataName + "Answered"))
            {
                totalAnswered = PlayerPrefs.GetInt(dataName + "Answered");
            }
            Debug.Log("Loading Data Complete");
        }
    }

    /* Debug to clear all info about answers etc */
    public void ResetAnswers()
    {
        // persons is not cleared, so its ordering survives a reset.
        hearts.Clear();
        heartBrokes.Clear();
        totalAnswered = 0;
        SaveData();
        SingletonScriptableObject<Preferences>.Instance.isResetActivated = false;
    }
}
