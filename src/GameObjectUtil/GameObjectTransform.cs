/*
 * Helpers for reparenting a GameObject at a given local position and for finding a descendant by
 * name, optionally fetching its NGUI label or sprite component.
 */
using UnityEngine;

namespace GameObjectUtil
{
    public class Set
    {
        static public void Parent(GameObject child, GameObject parent , Vector3 localPos)
        {
            Transform transform = child.transform;
            transform.parent = parent.transform;
            // The parent is assigned first, so localPos is applied relative to the new parent.
            transform.localPosition = localPos;
        }
    }

    public class FindChild
    {
        public static UILabel Label(string szName, GameObject goBase)
        {
            GameObject go = GameObject(szName, goBase);
            if (go == null) return null;

            return go.GetComponent<UILabel>();
        }

        public static UISprite Sprite(string szName, GameObject goBase)
        {
            GameObject go = GameObject(szName, goBase);
            if (go == null) return null;

            return go.GetComponent<UISprite>();
        }

        public static GameObject GameObject(string szName, GameObject goBase)
        {
            // Passing true includes inactive objects, and the array also holds goBase's own
            // transform, so goBase itself can match; the first name match in this order wins.
            Transform[] transChilds = goBase.GetComponentsInChildren<Transform>(true);
            foreach ( Transform trans in transChilds )
            {
                if (trans.name == szName)
                {
                    return trans.gameObject;
                }
            }
            return null;
        }
    }
}
