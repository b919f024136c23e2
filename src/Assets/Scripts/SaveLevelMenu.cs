/*
 * Serializes the editor's current LevelData to JSON at persistentDataPath/<name>.json, overwriting
 * any file of that name, then opens Windows Explorer with the saved file selected.
 */
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Process = System.Diagnostics.Process;

namespace Assets.Scripts
{
    public class SaveLevelMenu : MonoSingleton<SaveLevelMenu>
    {
        [SerializeField]
        private InputField _levelName;

        public void Save()
        {
            string fileName = _levelName.text.Trim();

            // An empty or whitespace-only name saves nothing.
            if (StringUtil.IsNullOrEmpty(fileName))
            {
                return;
            }

            string content = JsonConvert.SerializeObject(LevelEditor.instance.LevelData);
            string path = Application.persistentDataPath + "/" + fileName + ".json";

            File.WriteAllText(path, content);

            Debug.Log($"saved to {path}");

            // Explorer's /select argument takes a backslash path, so the forward-slash path is
            // converted and quoted.
            Process.Start("explorer.exe", "/select,\"" + path.Replace("/", "\\") + "\"");
        }

        protected override void InternalInit()
        {
        }

        protected override void InternalOnDestroy()
        {
        }
    }
}
