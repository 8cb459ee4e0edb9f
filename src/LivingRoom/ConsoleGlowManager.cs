using DG.Tweening;
using UnityEngine;

namespace LivingRoom
{
	/// <summary>
	/// The glow renderers below this object around the console: off at Init, lit while a cartridge
	/// is being put in.
	/// </summary>
	public class ConsoleGlowManager : SingletonKTBehavior<ConsoleGlowManager>
	{
		private Renderer[] _glows;
		private string _tag;

		public void Init()
		{
			_tag = Routines.GetTag(this, "cglow");
			_glows = GetComponentsInChildren<Renderer>(true);
			Glow(false, true);
		}

		public void Glow(bool state, bool immediately = false)
		{
			Routines.Kill(_tag);
			foreach (Renderer glow in _glows)
			{
				glow.material.DOFade(state ? 1f : 0f, immediately ? 0f : 0.5f).SetId(_tag);
			}
		}
	}
}
