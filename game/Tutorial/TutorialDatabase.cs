/*
 * Editor-created asset holding a list of tutorial definitions.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Tutorial
{
    [CreateAssetMenu]
    public class TutorialDatabase : ScriptableObject
    {
        public List<Tutorial> Tutorials;
    }
}
