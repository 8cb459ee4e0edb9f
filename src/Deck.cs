/*
 * Hands out items from a shuffled array in order, reshuffling once every item has been drawn, so
 * each item comes out once per pass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Deck<T>  {

	private T[] _deck;
	private int _ndx;
	
	private bool _initted;

	[HideInInspector]
	public int Count;
	
	public Deck(){
		
	}
	
	public void Init( T[] deck ){
		_deck = deck;		
		_initted = true;
		ShuffleDeck();
		Count = _deck.Length;
	}
	
	public void Init( List<T> deck ){
		Init( deck.ToArray() );
	}
	
	public T Get(){
		if( !_initted ){
			DBug.print("DECK: Gotten without initialization. No go.");
			return default(T);
		}

		// The reshuffle is lazy: it happens on the draw after the last item, and it resets _ndx to
		// zero.
		if( _ndx == _deck.Length ){
			ShuffleDeck();
		}
		
		T retVal = _deck[_ndx];
		
		_ndx+=1;
		
		return retVal;
	}
	
	private void ShuffleDeck(){
		_deck = CollectionUtils.Shuffle( _deck );
		_ndx = 0;
	}

}
