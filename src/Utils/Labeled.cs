using System.Collections.Generic;
using UnityEngine;

namespace Utils
{
    /// <summary>
    /// Tags its GameObject with text labels and registers it in a static registry shared by every
    /// Labeled instance. Registration happens in Awake and removal in OnDestroy. An object whose
    /// GameObject has never been active is not registered yet.
    /// </summary>
    public class Labeled : MonoBehaviour
    {
        /// <summary>
        /// holds all registered gameobjects with their corresponding labels
        /// </summary>
        private static Dictionary<string, List<GameObject>> objects = new Dictionary<string, List<GameObject>>();

        /// <summary>
        /// Read once in Awake to register. Changes made after that do not update the registry. They
        /// do affect the Contains checks and the filtering in FindGameObjectsContainingAllLabels,
        /// which read this list directly.
        /// </summary>
        public List<string> Labels;

        /// <summary>
        /// The labels registered in Awake, so OnDestroy removes the object from exactly those lists.
        /// </summary>
        private List<string> registeredLabels;

        private void Awake()
        {
            registeredLabels = new List<string>(Labels);
            // A label listed twice is harmless: the Contains check below keeps the object in each
            // label's list only once.
            foreach (string label in Labels)
            {
                if (!objects.ContainsKey(label))
                {
                    objects.Add(label, new List<GameObject>());
                }

                if (!objects[label].Contains(this.gameObject))
                {
                    objects[label].Add(this.gameObject);
                }
            }
        }

        private void OnDestroy()
        {
            foreach (string label in registeredLabels)
            {
                // The key check matters when a label appears twice in Labels. The first pass may
                // already have emptied and removed that key.
                if (objects.ContainsKey(label))
                {
                    objects[label].Remove(this.gameObject);

                    // Labels with no objects left are dropped, so a lookup for them returns null
                    // rather than an empty list.
                    if (objects[label].Count == 0)
                    {
                        objects.Remove(label);
                    }
                }
            }
        }

        /// <summary>
        /// Logs out the contents of the label and game object pairs
        /// </summary>
        public static void DebugLog()
        {
            // Output is one line per label, with object names joined by ", " and no trailing
            // newline. For example, "enemy: A, B\nitem: C".
            string log = string.Empty;

            int keyIndex = 0;
            foreach (KeyValuePair<string, List<GameObject>> pair in objects)
            {
                log += pair.Key + ": ";

                int objectIndex = 0;
                foreach (GameObject obj in pair.Value)
                {
                    log += obj.name;
                    if (objectIndex < pair.Value.Count - 1)
                    {
                        log += ", ";
                    }
                    objectIndex++;
                }

                if (keyIndex < objects.Count - 1)
                {
                    log += "\n";
                }
                keyIndex++;
            }

            Debug.Log(log);
        }

        /// <summary>
        /// returns all gameobjects with the specified label in a list
        /// </summary>
        /// <param name="label">the label a gameobject should have</param>
        /// <returns>a list of the specified gameobjects</returns>
        public static List<GameObject> FindGameObjectsContainingLabel(string label)
        {
            // Returns null for a label nobody has registered. A known label returns the registry's
            // own list, not a copy, so changing the result changes the registry.
            List<GameObject> foundGameObjects = null;

            if (objects.ContainsKey(label))
            {
                foundGameObjects = objects[label];
            }

            return foundGameObjects;
        }

        /// <summary>
        /// returns all gameobjects with any of the specified labels in a list.
        /// If there are not OBJECTS WITH the labels, an empty list will be returned, not null.
        /// </summary>
        /// <param name="labels">the labels a gameobject should have at least ONE of</param>
        /// <returns>a list of found gameobjects that match the requirement</returns>
        public static List<GameObject> FindGameObjectsContainingAnyLabels(string[] labels)
        {
            // Objects come out in label order, then registration order. Each object appears once
            // even if it matches several labels.
            List<GameObject> result = new List<GameObject>();

            for (int i = 0; i < labels.Length; i++)
            {
                List<GameObject> found = FindGameObjectsContainingLabel(labels[i]);
                // Unknown labels are skipped instead of failing, so the result is empty rather
                // than null when nothing matches.
                if (found == null)
                {
                    continue;
                }

                foreach (GameObject obj in found)
                {
                    if (!result.Contains(obj))
                    {
                        result.Add(obj);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// returns all gameobjects with any of the specified labels in a list.
        /// If there are not OBJECTS WITH the labels, an empty list will be returned, not null.
        /// </summary>
        /// <param name="labels">the labels a gameobject should have at least ONE of</param>
        /// <returns>a list of found gameobjects that match the requirement</returns>
        public static List<GameObject> FindGameObjectsContainingAnyLabels(List<string> labels)
        {
            // Same as the array overload: ordered by label, then registration, with duplicates
            // removed.
            List<GameObject> result = new List<GameObject>();

            for (int i = 0; i < labels.Count; i++)
            {
                List<GameObject> found = FindGameObjectsContainingLabel(labels[i]);
                if (found == null)
                {
                    continue;
                }

                foreach (GameObject obj in found)
                {
                    if (!result.Contains(obj))
                    {
                        result.Add(obj);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// returns all gameobjects with all of the specified labels in a list.
        /// If there are not OBJECTS WITH the labels, an empty list will be returned, not null.
        /// </summary>
        /// <param name="labels">the labels a gameobject should all labels of</param>
        /// <returns>a list of found gameobjects that match the requirement</returns>
        public static List<GameObject> FindGameObjectsContainingAllLabels(string[] labels)
        {
            List<GameObject> result = new List<GameObject>();
            // Only objects carrying at least one requested label can qualify, so the union narrows
            // the candidates before checking every label. An empty label array therefore returns
            // an empty list, not every object.
            List<GameObject> found = FindGameObjectsContainingAnyLabels(labels);

            foreach (GameObject obj in found)
            {
                bool containsAll = true;
                for (int lIndex = 0; lIndex < labels.Length; lIndex++)
                {
                    // Checks the object's current Labels, which can differ from what was
                    // registered in Awake.
                    if (!obj.GetComponent<Labeled>().Labels.Contains(labels[lIndex]))
                    {
                        containsAll = false;
                        break;
                    }
                }

                if (!result.Contains(obj) && containsAll)
                {
                    result.Add(obj);
                }
            }

            return result;
        }

        /// <summary>
        /// returns all gameobjects with all of the specified labels in a list.
        /// If there are not OBJECTS WITH the labels, an empty list will be returned, not null.
        /// </summary>
        /// <param name="labels">the labels a gameobject should all labels of</param>
        /// <returns>a list of found gameobjects that match the requirement</returns>
        public static List<GameObject> FindGameObjectsContainingAllLabels(List<string> labels)
        {
            List<GameObject> result = new List<GameObject>();
            // As with the array overload, an empty label list yields an empty result.
            List<GameObject> found = FindGameObjectsContainingAnyLabels(labels);

            foreach (GameObject obj in found)
            {
                bool containsAll = true;
                for (int lIndex = 0; lIndex < labels.Count; lIndex++)
                {
                    if (!obj.GetComponent<Labeled>().Labels.Contains(labels[lIndex]))
                    {
                        containsAll = false;
                        break;
                    }
                }

                if (!result.Contains(obj) && containsAll)
                {
                    result.Add(obj);
                }
            }

            return result;
        }

        /// <summary>
        /// checks if a specific label is contained within the gameobject's set of labels
        /// </summary>
        /// <param name="labeled">the gameobject to search in</param>
        /// <param name="label">the label to search for</param>
        /// <returns>true if the label is contained, false if it's not</returns>
        public static bool ContainsLabel(Labeled labeled, string label)
        {
            return labeled.Labels.Contains(label);
        }

        /// <summary>
        /// checks if ANY of the labels are contained within the gameobject's set of labels.
        /// If ALL of the labels are contained, it will return true too.
        /// </summary>
        /// <param name="labeled">the gameobject to search in</param>
        /// <param name="labels">an array of labels to search for</param>
        /// <returns>true if ANY of the labels are contained, false if not</returns>
        public static bool ContainsAnyLabels(Labeled labeled, string[] labels)
        {
            // An empty array returns false.
            for (int index = 0; index < labels.Length; index++)
            {
                if (labeled.Labels.Contains(labels[index]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// checks if ANY of the labels are contained within the gameobject's set of labels.
        /// If ALL of the labels are contained, it will return true too.
        /// </summary>
        /// <param name="labeled">the gameobject to search in</param>
        /// <param name="labels">a list of labels to search for</param>
        /// <returns>true if ANY of the labels are contained, false if not</returns>
        public static bool ContainsAnyLabels(Labeled labeled, List<string> labels)
        {
            for (int index = 0; index < labels.Count; index++)
            {
                if (labeled.Labels.Contains(labels[index]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// checks if ALL of the labels are contained within the gameobject's set of labels.
        /// If only some of the labels are contained, it will return false.
        /// </summary>
        /// <param name="labeled">the gameobject to search in</param>
        /// <param name="labels">an array of labels to search for</param>
        /// <returns>true if ALL of the labels are contained, false if not</returns>
        public static bool ContainsAllLabels(Labeled labeled, string[] labels)
        {
            // An empty array returns true, since no requested label is missing.
            for (int index = 0; index < labels.Length; index++)
            {
                if (!labeled.Labels.Contains(labels[index]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// checks if ALL of the labels are contained within the gameobject's set of labels.
        /// if only some of the labels are contained, it will return false.
        /// </summary>
        /// <param name="labeled">the gameobject to search in</param>
        /// <param name="labels">a list of labels to search for</param>
        /// <returns>true if ALL of the labels are contained, false if not</returns>
        public static bool ContainsAllLabels(Labeled labeled, List<string> labels)
        {
            // An empty list returns true.
            for (int index = 0; index < labels.Count; index++)
            {
                if (!labeled.Labels.Contains(labels[index]))
                {
                    return false;
                }
            }

            return true;
        }

        #region Instance related

        /// <summary>
        /// Check if a specific label is applied on this gameobject
        /// </summary>
        /// <param name="label">the label to check for</param>
        /// <returns>returns true if the label was found on the gameobject, false if not</returns>
        public bool ContainsLabel(string label)
        {
            return Labels.Contains(label);
        }

        /// <summary>
        /// Returns true if ANY of the specified labels are applied on the gameobject.
        /// </summary>
        /// <param name="labels">the labels to check for</param>
        /// <returns>returns true if any of the labels were found on the gameobject</returns>
        public bool ContainsAnyLabels(string[] labels)
        {
            // An empty array returns false.
            for (int index = 0; index < labels.Length; index++)
            {
                if (Labels.Contains(labels[index]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true if ANY of the specified labels are applied on the gameobject.
        /// </summary>
        /// <param name="labels">the labels to check for</param>
        /// <returns>returns true if any of the labels were found on the gameobject</returns>
        public bool ContainsAnyLabels(List<string> labels)
        {
            for (int index = 0; index < labels.Count; index++)
            {
                if (Labels.Contains(labels[index]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true if ALL of the specified labels are applied on the gameobject.
        /// </summary>
        /// <param name="labels">the labels to check for</param>
        /// <returns>returns true if all of the labels were found on the gameobject</returns>
        public bool ContainsAllLabels(string[] labels)
        {
            // An empty array returns true.
            for (int index = 0; index < labels.Length; index++)
            {
                if (!Labels.Contains(labels[index]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true if ALL of the specified labels are applied on the gameobject.
        /// </summary>
        /// <param name="labels">the labels to check for</param>
        /// <returns>returns true if all of the labels were found on the gameobject</returns>
        public bool ContainsAllLabels(List<string> labels)
        {
            for (int index = 0; index < labels.Count; index++)
            {
                if (!Labels.Contains(labels[index]))
                {
                    return false;
                }
            }

            return true;
        }

        #endregion
    }
}
