/*
 * Serializable dot record whose coordinates and flags are all strings.
 */
using UnityEngine;

[System.Serializable]
public class PointMobile
{
    public string x;
    public string y;
    public string turn;
    public string winner;
    public string owner;
}
