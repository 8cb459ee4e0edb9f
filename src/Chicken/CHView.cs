/*
 * Updates the Chicken game's screen from CHModel state. It sizes the player grid and rotates areas
 * to face their side of the table, routes win and lose results to each area, hides the setup
 * buttons at play time, and animates the shared egg counter. Init must run before OnConsumedEgg,
 * because it caches the counter text and panel and initialises the carton counter with the model's
 * cap.
 */
using MEC;
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Chicken
{
    public class CHView: SingletonKTBehavior<CHView>
    {
        TextMeshProUGUI _counterText;
        RectTransform _counterPanel;

		string _counterTag;

		RectTransform _canvas;

		public void Init()
		{
			_counterTag = Routines.GetTag(this, "chco");
			var counter = GameObject.Find("Counter");
			var text = counter.transform.Find("Text");
			_counterText = text.GetComponent<TextMeshProUGUI>();
			_counterText.text = SingletonKTBehavior<CHModel>.instance._counter.ToString();
			_counterPanel = counter.GetComponent<RectTransform>();
			_canvas = GameObject.Find("Canvas").GetComponent<RectTransform>();

			SingletonKTBehavior<CartonCounter>.instance.Init(SingletonKTBehavior<CHModel>.instance._max);
		}

        public void RemovePlayer(PlayerArea a)
        {
			// The area is detached before Destroy so the grid layout stops counting it right away,
			// since Unity only destroys the object at the end of the frame.
			a.transform.SetParent(null, false);
			GameObject.Destroy(a.gameObject);
        }

		public void DeclareWinner(PlayerArea winner)
		{
			foreach (var area in SingletonKTBehavior<CHModel>.instance._areas)
			{
				// Matching is by the randomly generated name, so any area sharing the winner's
				// name is also treated as a winner.
				if (area._name == winner._name)
				{
					area.OnWonGame();
				} 
				else 
				{
					area.OnLostGame();
				}
			}
		}

		public void UpdateUIs()
		{
			var rect = _canvas.rect;
			var count = SingletonKTBehavior<CHModel>.instance._areas.Count;

			if (count == 0)
			{
				return;
			}

			var rt = SingletonKTBehavior<CHModel>.instance._gridRT;
			// For example, 5 players give 2 rows and ceil(5/2) = 3 columns, so each cell is a
			// third of the canvas width and half its height.
			var rows = (count > 2) ? 2 : 1;
			var cols = Mathf.Ceil(count / (float)rows);

			SingletonKTBehavior<CHModel>.instance._uiGrid.cellSize = 
				new Vector2(rect.width / cols, 
							rect.height / rows);

			for (var i = 0; i < rt.childCount; i++)
			{
				// The first half of the children turn 180°. With 5 children the limit is 2.5, so
				// indices 0 to 2 flip and face the opposite edge.
				var angle = (i < (rt.childCount / 2f)) ? 180f : 0f;
				rt.GetChild(i).eulerAngles = new Vector3(0, 0, angle);
            }
			
			foreach (var p in SingletonKTBehavior<CHModel>.instance._areas)
			{
				p.OnUpdatedUI();
			}
		}

		public void OnPlayGame()
		{
			GameObject.Find("MorePlayersButton").SetActive(false);
			GameObject.Find("FewerPlayersButton").SetActive(false);
			GameObject.Find("PlayButton").SetActive(false);

			foreach (var p in SingletonKTBehavior<CHModel>.instance._areas)
			{
				p.OnPlayGame();
			}
		}

		public void OnConsumedEgg(PlayerArea player)
		{
			// Reads the model's counter, so the model must be incremented before this runs.
			_counterText.text = SingletonKTBehavior<CHModel>.instance._counter.ToString();
			// The pop is relative to the current scale, so quick presses compound (1.1, then 1.21)
			// before the 0.5 s tween settles back to 1.
			var scaleFactor = _counterPanel.transform.localScale.x * 1.1f;
			_counterPanel.localScale = Vector3.one * scaleFactor;
			_counterPanel.DOScale(Vector3.one, 0.5f).SetId(_counterTag).SetEase(Ease.InCubic);

			SingletonKTBehavior<CartonCounter>.instance.EggsShown(SingletonKTBehavior<CHModel>.instance._counter,
																  player._color);
		}
    }
}
