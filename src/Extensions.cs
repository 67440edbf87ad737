/*
 * Extension helpers that walk a Transform hierarchy. They collect descendants by tag, by
 * SkinnedMeshRenderer or all of them, find a descendant by name, and step an enum to its next
 * value. The list searches recurse depth-first in child order and never include the starting
 * Transform itself, while FindDeepChild searches breadth-first and does test the start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Extensions
{
    public static GameObject FindObjectWithTag(this Transform parent, string tag, bool getOnlyActiveObjects = false)
    {
        // Returns the first entry of the depth-first result, or null when nothing matched.
        var result = FindObjectsWithTag(parent, tag, getOnlyActiveObjects, true);

        if (result.Count > 0) return result[0];

        return null;
    }

    public static List<GameObject> FindObjectsWithTag(this Transform parent, string tag, bool getOnlyActiveObjects = false, bool getOnlyFist = false)
    {
        List<GameObject> taggedGameObjects = new List<GameObject>();

        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);

            if (child.CompareTag(tag))
            {
                // activeSelf checks only the child's own flag, so a child under an inactive parent
                // can still be returned.
                if (!getOnlyActiveObjects || (getOnlyActiveObjects && child.gameObject.activeSelf))
                {
                    taggedGameObjects.Add(child.gameObject);
                    if(getOnlyFist)
                    {
                        break;
                    }
                }
            }

            if (child.childCount > 0)
            {
                // Descendants are appended right after their parent, which gives pre-order
                // depth-first results.
                taggedGameObjects.AddRange(FindObjectsWithTag(child, tag, getOnlyActiveObjects));
            }
        }

        return taggedGameObjects;
    }

    public static List<GameObject> FindAllChilds(this Transform parent)
    {
        List<GameObject> allies = new List<GameObject>();

        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);

            allies.Add(child.gameObject);

            if (child.childCount > 0)
            {
                allies.AddRange(FindAllChilds(child));
            }
        }

        return allies;
    }

    public static List<GameObject> FindObjectsWithSkinnedMashRenderer(this Transform parent)
    {
        List<GameObject> gameObjects = new List<GameObject>();

        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);

            if (child.GetComponent<SkinnedMeshRenderer>() != null)
            {
                gameObjects.Add(child.gameObject);
            }

            if (child.childCount > 0)
            {
                gameObjects.AddRange(FindObjectsWithSkinnedMashRenderer(child));
            }
        }

        return gameObjects;
    }

    public static T GetNextEnum<T>(this T src) where T : struct
    {
        if (!typeof(T).IsEnum)
            throw new System.ArgumentException(string.Format("Argument {0} is not an Enum", typeof(T).FullName));

        // Values come in the order Enum.GetValues returns them, and the value after the last wraps
        // to the first. For {A,B,C}, C gives A; a value not in the list gets index -1+1 = 0 and
        // also gives A.
        T[] values = (T[])System.Enum.GetValues(src.GetType());
        int j = System.Array.IndexOf<T>(values, src) + 1;
        return (values.Length == j) ? values[0] : values[j];
    }

    /// <summary>
    ///     Finds a Transform recursively in all children by name
    /// </summary>
    /// <param name="aName">name of child to be found</param>
    /// <returns>found child or null</returns>
    public static Transform FindDeepChild(this Transform aParent, string aName)
    {
        // The search is breadth-first, so the match nearest the root wins, and aParent itself is
        // checked first.
        Queue<Transform> queue = new Queue<Transform>();
        queue.Enqueue(aParent);
        while (queue.Count > 0)
        {
            var c = queue.Dequeue();
            if (c.name == aName)
                return c;
            foreach (Transform t in c)
                queue.Enqueue(t);
        }
        return null;
    }
}
