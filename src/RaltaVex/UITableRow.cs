/*
 * Fills one leaderboard row from a table entry: each named child area has a Text child that
 * receives the place, name or score, and the row gets a random tint.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RaltaVex
{
    public class UITableRow : KTBehavior
    {
        void SetText(string areaName, string s)
        {
            RectTransform t = transform.Find(areaName) as RectTransform;
            RectTransform textTransform = t.Find("Text") as RectTransform;
            Text text = textTransform.GetComponent<Text>();

            text.text = s;
        }

        public void Init(EDD_TableRow rowData)
        {
            Image image = GetComponent<Image>();
            // An alpha of 0.5 leaves each random color half transparent.
            image.color = new Color(Random.value, Random.value, Random.value, 0.5f);

            SetText("PlaceArea", rowData.placeString);
            SetText("NameArea", rowData.by_whom);
            SetText("ScoreArea", rowData.score.ToString());
        }

        public void Highlight()
        {
            Image i = transform.Find("Highlight").GetComponent<Image>();
            i.enabled = true;
        }
    }
}
