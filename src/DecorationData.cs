/*
 * A serializable record that pairs a decoration's name and sprite with its level and premium flag.
 */
using UnityEngine;

[System.Serializable]
public class DecorationData {
    public string Name;
    public Sprite Sprite;
    public string AssignedToLevel;
    public bool isPremium;
}
