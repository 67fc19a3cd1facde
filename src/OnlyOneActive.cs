using AdvancedInspector;
using System.Collections.Generic;
using UnityEngine;

   public class OnlyOneActive : MonoBehaviour
    {
        public string groupName = string.Empty;
        public bool agresiveMode = false;    //if it is true the component will disable the other GO

        /// <summary>
        /// The dictionary is static and shared by every instance, across scene loads, with one
        /// holder per group name.
        /// </summary>
        public static readonly Dictionary<string, OnlyOneActive> activeGroups = new Dictionary<string, OnlyOneActive>();

        public static bool IsActive(string group)
        {
            return activeGroups.ContainsKey(group); 
        }

        public void OnEnable()
        {
            if (activeGroups.ContainsKey(groupName))
            {
                // In aggressive mode the current holder is switched off, its OnDisable frees the
                // group entry, and the newcomer takes it.
                if (agresiveMode)
                {
                    activeGroups[groupName].gameObject.SetActive(false);
                }
                // A newcomer that is not aggressive turns itself off, so the existing holder keeps
                // the group.
                else if (activeGroups[groupName] != this)
                {
                    gameObject.SetActive(false);
                    return;
                }
            }

            activeGroups.Add(groupName, this);
        }

        public void OnDisable()
        {
            // Only the holder removes the entry, so newcomers that disabled themselves leave it
            // intact.
            if (activeGroups.ContainsKey(groupName) && activeGroups[groupName] == this)
                activeGroups.Remove(groupName);
        }
    }
