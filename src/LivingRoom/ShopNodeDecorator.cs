/*
 * Writes the given index number into the TextMeshPro label on this object's child named Text.
 */
using UnityEngine;
using TMPro;

namespace LivingRoom
{
    public class ShopNodeDecorator : MonoBehaviour
    {
        public void Init( int ndx )
        {
            Transform child = transform.Find( "Text" );
            child.GetComponent<TextMeshProUGUI>().text = ndx.ToString();
        }
    }
}
