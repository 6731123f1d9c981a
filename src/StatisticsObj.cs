/*
 * A serializable record of one id with total and waifu vote counts.
 */
using UnityEngine;

[System.Serializable]
public class StatisticsObj
{
    public int id;
    public int total_votes;
    public int waifu_votes;
}
