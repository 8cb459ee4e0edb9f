using UnityEngine;

namespace DinoFinder
{
	/// <summary>
	/// A creature walking from destination to destination.
	/// </summary>
	public class ItemBehavior : KTBehavior
	{
		public float _speed = 1f;	// world units per second

		private Trip _trip;
		private Vector3 _from;
		private Vector3 _to;
		private float _progress;
		private float _duration;

		/// <summary>
		/// One frame of walking. A finished (or no) trip first asks the title for the next one.
		/// </summary>
		public void UpdateItem()
		{
			if (_trip == null || _progress >= 1f)
			{
				_trip = TitleController.instance.GetNewDestination(this);
				_from = transform.position;
				_to = _trip._destination.GetRandomPosition();
				_progress = 0f;
				_duration = Mathf.Max(Vector2.Distance(_from, _to) / _speed, 0.1f);
			}
			_progress = Mathf.Min(1f, _progress + Time.deltaTime / _duration);
			transform.position = new Vector3(
				_from.x + (_to.x - _from.x) * _trip._xCurve.Evaluate(_progress),
				_from.y + (_to.y - _from.y) * _trip._yCurve.Evaluate(_progress),
				_from.z);
		}
	}
}
