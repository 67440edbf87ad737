/*
 * Serializable color entry naming a color part, a grid row and column and the Color itself; the
 * part defaults to HairColor and row and column to zero.
 */
using System;
using Common;
using UnityEngine;

namespace Models
{
    [Serializable]
    public class PlayerColorData
    {
        public string name;
        public ColorPartName colorPartName = ColorPartName.HairColor;
        public int rowNumber = 0;
        public int columnNumber = 0;
        public Color color;
    }

}
