/*
 * Spawns the items for one A-to-B effect and runs their flight. StartAtoB creates count items at
 * point A, records them in _allItems and starts the batch coroutine from AnimationUtils on this
 * component. It passes ReleaseItem, so each item is removed and destroyed when its flight ends.
 * StopAtoB halts every running coroutine and releases whatever items remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace QuadeVo.AtoB
{
    public class AtoBFxController : MonoBehaviour
    {
        [SerializeField] private Camera _mainCamera;
        [SerializeField] private ItemsBodies _bodies;
        [SerializeField] private AtoBItem _itemBasePrefab;
        [SerializeField] private float _distanceFromCamera = 5f;

        /// <summary>
        /// The items currently alive; they are added in StartAtoB and removed in ReleaseItem.
        /// </summary>
        private List<AtoBItem> _allItems = new List<AtoBItem>();

        public Camera MainCamera => _mainCamera;
        public float DistanceFromCamera => _distanceFromCamera;

        public void StartAtoB(int count, string type, BezierSegment segment, MotionData motionData, bool reverse = false,
            Action onCompleteItem = null, Action onCompleteAllItems = null)
        {
            AtoBItem[] items = GetItems(count, type, segment.PointA.Point, _itemBasePrefab);

            _allItems.AddRange(items.ToList());
            StartCoroutine(AnimationUtils.StartAnimationProcesses(items, segment, motionData, this, ReleaseItem, reverse,
                onCompleteItem, onCompleteAllItems));
        }

        public void StopAtoB()
        {
            // All batch and per-item coroutines run on this component, so this stops them before
            // they can fire any more callbacks.
            StopAllCoroutines();
            // The list is copied because ReleaseItem removes entries from _allItems during the
            // loop. The null check skips the null entries that GetItems keeps for unknown types.
            AtoBItem[] all = _allItems.ToArray();
            foreach (var item in all)
            {
                if (item != null)
                {
                    ReleaseItem(item);
                }
            }
        }

        private AtoBItem[] GetItems(int count, string type, Vector3 pos, AtoBItem itemBasePrefab)
        {
            List<AtoBItem> items = new List<AtoBItem>();

            for (int i = 0; i < count; i++)
            {
                AtoBItem item = CreateItem(itemBasePrefab, pos, type);
                if (item != null)
                {
                    // The item stays hidden until its AnimationProcess starts and reactivates it.
                    item.gameObject.SetActive(false);
                }
                // Null items are kept so the batch still counts one process per requested item.
                items.Add(item);
            }

            return items.ToArray();
        }

        /// <summary>
        /// Virtual, so subclasses can replace how items are created; ReleaseItem is virtual as
        /// well.
        /// </summary>
        protected virtual AtoBItem CreateItem(AtoBItem itemBodyPrefab, Vector3 startPosition, string type)
        {
            GameObject body = _bodies.GetBody(type);

            if (body == null)
            {
                // When no body is registered under this type name, the item is null.
                return null;
            }

            var newObj = Instantiate(itemBodyPrefab.gameObject, startPosition, Quaternion.identity);
            newObj.transform.localScale = Vector3.one;

            var atoBItem = newObj.GetComponent<AtoBItem>();
            if (atoBItem != null)
            {
                atoBItem.InitBody(body);
            }

            return atoBItem;
        }

        protected virtual void ReleaseItem(AtoBItem item)
        {
            _allItems.Remove(item);
            Destroy(item.gameObject);
        }
    }
}
