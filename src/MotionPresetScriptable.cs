/*
 * An asset wrapper that stores one MotionData preset, so presets can be shared between scenes.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MotionPreset", menuName = "A to B/Create Motion Preset", order = 1)]
public class MotionPresetScriptable : ScriptableObject
{
    public MotionData Data;
}
