/*
 * A ScriptableObject asset, created from the asset menu, that holds one multi-line string editable
 * in the Inspector and readable or writable through Value.
 */
using UnityEngine;

namespace RoboRyanTron.Unite2017.Variables
{
    [CreateAssetMenu(fileName = "StringVariable", menuName = "CalsaLio/Utils/StringVariable")]
    public class StringVariable : ScriptableObject
    {
        [SerializeField, TextArea(1, 5)] private string value = string.Empty;

        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }
    }
}
