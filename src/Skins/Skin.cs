// A player skin: the opaque and overlay materials for the body parts, and the gender it shows.
using System;
using UnityEngine;

namespace Skins
{
    [Serializable]
    public class Skin
    {
        public enum Gender
        {
            Male,
            Female
        }

        public int index;
        public Gender gender;
        public Material opaqueMaterial;
        public Material alphaMaterial;
    }
}
