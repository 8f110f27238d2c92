using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Evdarel
{
    /// <summary>
    /// Thin wrapper over PlayerPrefs that keeps a list of the keys it has set under "allPrefs".
    /// </summary>
    class BFPlayerPrefs
    {
        private static List<string> AllSavedPrefs;
        public BFPlayerPrefs()
        {
            AllSavedPrefs = new List<string>();
            string fetchedPrefs = PlayerPrefs.GetString("allPrefs");
            // JsonUtility cannot read a top-level List, so this does not restore the saved key
            // names; AddPref then starts a new list when it is null.
            AllSavedPrefs= JsonUtility.FromJson<List<string>>(fetchedPrefs);
        }

        /// <summary>
        /// Add that pref to the list so we can clear it out if necessary
        /// </summary>
        /// <param name="pref">Pref.</param>
        private static void AddPref(string pref)
        {

            if (AllSavedPrefs == null)
                AllSavedPrefs = new List<string>();

            if (!AllSavedPrefs.Contains(pref))
            {
                AllSavedPrefs.Add(pref);
            }
            // Rewritten on every Set, even when the key was already listed.
            PlayerPrefs.SetString("allPrefs", JsonUtility.ToJson(AllSavedPrefs));
        }

        /// <summary>
        /// Gets the int pref.
        /// </summary>
        /// <returns>The int pref.</returns>
        /// <param name="pref">Pref.</param>
        /// <param name="defaultVal">Default value.</param>
        public static int GetInt(string pref, int defaultVal = 0)
        {
            return PlayerPrefs.GetInt(pref, defaultVal);
        }

        /// <summary>
        /// Gets the float pref.
        /// </summary>
        /// <returns>The float pref.</returns>
        /// <param name="pref">Pref.</param>
        /// <param name="defaultVal">Default value.</param>
        public static float GetFloat(string pref, float defaultVal = 0.0f)
        {
            return PlayerPrefs.GetFloat(pref, defaultVal);
        }

        /// <summary>
        /// Gets the string pref.
        /// </summary>
        /// <returns>The string pref.</returns>
        /// <param name="pref">Pref.</param>
        /// <param name="defaultVal">Default value.</param>
        public static string GetString(string pref, string defaultVal = "")
        {
            return PlayerPrefs.GetString(pref, defaultVal);
        }

        /// <summary>
        /// Sets the int pref.
        /// </summary>
        /// <param name="pref">Pref.</param>
        /// <param name="val">Value.</param>
        public static void SetInt(string pref, int val)
        {
            PlayerPrefs.SetInt(pref, val);
            AddPref(pref);
        }

        /// <summary>
        /// Sets the float pref.
        /// </summary>
        /// <param name="pref">Pref.</param>
        /// <param name="val">Value.</param>
        public static void SetFloat(string pref, float val)
        {
            PlayerPrefs.SetFloat(pref, val);
            AddPref(pref);
        }


        /// <summary>
        /// Sets the string pref.
        /// </summary>
        /// <param name="pref">Pref.</param>
        /// <param name="val">Value.</param>
        public static void SetString(string pref, string val)
        {
            PlayerPrefs.SetString(pref, val);
            AddPref(pref);
        }
    }
}
