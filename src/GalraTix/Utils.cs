using System.Collections.Generic;
using UnityEngine;

namespace GalraTix
{
    public class Utils
    {
        /// <summary>
        /// True when some object of the list, other than obj itself, is closer to obj than
        /// distance.
        /// </summary>
        public static bool CheckDistanceToList(GameObject obj, List<GameObject> objects, float distance)
        {
            if (obj == null || objects == null)
                return false;

            foreach (GameObject other in objects)
            {
                if (other == null || other == obj)
                    continue;
                if (Vector3.Distance(obj.transform.position, other.transform.position) < distance)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Adds every descendant of root (inactive ones included) that carries the tag to found.
        /// </summary>
        public static void FindGameObjectWithTagChildrenRecursively(GameObject root, string tag, List<GameObject> found)
        {
            if (root == null)
                return;

            Transform rootTransform = root.transform;
            for (int i = 0; i < rootTransform.childCount; i++)
            {
                GameObject child = rootTransform.GetChild(i).gameObject;
                if (child.tag == tag)
                    found.Add(child);
                FindGameObjectWithTagChildrenRecursively(child, tag, found);
            }
        }

        /// <summary>
        /// Depth-first search of root's descendants (inactive ones included) for the first one with
        /// the name; null when there is none.
        /// </summary>
        public static GameObject FindGameObjectChildrenRecursively(GameObject root, string name)
        {
            if (root == null)
                return null;

            Transform rootTransform = root.transform;
            for (int i = 0; i < rootTransform.childCount; i++)
            {
                GameObject child = rootTransform.GetChild(i).gameObject;
                if (child.name == name)
                    return child;
                GameObject found = FindGameObjectChildrenRecursively(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
