/*
 * Builds a card from a prefab: tints its title child, randomly flips the marks sprite and the root
 * sprite on each axis, and labels it with the model's most recent seed and its level index shown
 * 1-based. It also starts a drop shadow cast from the scene object named Light, so Init must run
 * first.
 */
using UnityEngine;
using TMPro;

namespace Fundoku
{
	public class CardFactory : SingletonKTBehavior<CardFactory>
	{
		public GameObject _cardPrefab;
		
		private Transform	_light;

		public void
		Init()
		{
			_light = GameObject.Find("Light").transform;
		}
		public GameObject
		MakeCard(int size, Color c)
		{
			// Any size other than 4 is only logged; the card is still built.
			if (size != 4)	Debug.LogError("cant make cards not for size 4.");
			GameObject cardGO	= Instantiate(_cardPrefab);
			cardGO.transform.Find("CardTitle").GetComponent<SpriteRenderer>().color	= c;
			SpriteRenderer cardMarks	= cardGO.transform.Find("CardMarks").GetComponent<SpriteRenderer>();
			cardMarks.flipX	= Random.value>0.5f?true:false;
			cardMarks.flipY	= Random.value>0.5f?true:false;
			SpriteRenderer cardTitle	= cardGO.GetComponent<SpriteRenderer>();
			cardTitle.flipX				= Random.value>0.5f?true:false;
			cardTitle.flipY				= Random.value>0.5f?true:false;
			cardGO.transform.Find("Seed").GetComponent<TextMeshPro>().text	= "("+SingletonKTBehavior<SUModel>.instance._mostRecentSeed + ")";
			cardGO.transform.Find("Level").GetComponent<TextMeshPro>().text	= "#"+(SingletonKTBehavior<SUModel>.instance._levelNdx + 1);
			PixelDropShadow ps	= cardGO.transform.Find("CardShadow").GetComponent<PixelDropShadow>();
			ps._light	= _light;
			ps.Init();
			ps.SetUpdating(true);
			return cardGO;
		}
	}
}
