/*
 * Component whose Start and Update are empty.
 */
using DG.Tweening;
using FrogJump;
using UnityEngine;
namespace FrogJump
{
	public class RainbowBehavior : KTBehavior
	{
		void Start()
		{
		}

		void Update()
		{

		}
	}
}
