/*
 * An empty class whose only member is a parameterless constructor.
 */
using UnityEngine;

namespace TroubleCat {
	public class Fight
{
	public Fight() {}
}
}
