/*
 * A flying item whose visual body is instantiated as a child of BodyHolder. RotationOffset is the
 * transform that AnimationUtils spins.
 */
using UnityEngine;

namespace QuadeVo.AtoB
{
    public class AtoBItem : MonoBehaviour
    {
        public Transform RotationOffset;
        public Transform BodyHolder;

        public void InitBody(GameObject prefab)
        {
            ClearHolder();
            // The body takes the holder's position and rotation and follows it as a child.
            GameObject newBody = Instantiate(prefab, BodyHolder.position, BodyHolder.rotation, BodyHolder);
        }

        private void ClearHolder()
        {
            for (int a = BodyHolder.childCount - 1; a > 0 ; a--)
            {
                Destroy(BodyHolder.GetChild(a).gameObject);
            }
        }
    }
}
