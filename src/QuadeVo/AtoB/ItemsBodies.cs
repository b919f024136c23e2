/*
 * An inspector-editable lookup that maps body type names to the prefabs used as item visuals.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuadeVo.AtoB
{
    [Serializable]
    public class ItemsBody
    {
        public string Name;
        public GameObject Body;
    }

    [Serializable]
    public class ItemsBodies
    {
        [SerializeField] private List<ItemsBody> Bodies;

        public GameObject GetBody(string name)
        {
            // With duplicate names, the first matching entry wins. When nothing matches it returns
            // null, and CreateItem then produces no item.
            var body = Bodies.Find(x => x.Name == name);
            return body != null ? body.Body : null;
        }
    }
}
