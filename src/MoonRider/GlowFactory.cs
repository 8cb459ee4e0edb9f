/*
 * Builds glow animations from a prefab, feeding them sprite frames looked up by name pattern from
 * a SpriteHolder on the child named Sprites. Init must run before AddGlow. Calling AddGlow without
 * a name picks one of three star glow patterns at random.
 */
using System;
using UnityEngine;

namespace MoonRider
{
    public class GlowFactory : SingletonKTBehavior<GlowFactory>
    {
        public GameObject _glowPrefab;

        private SpriteHolder _spriteHolder;
        
        public void Init()
        {
            _spriteHolder = transform.Find("Sprites").GetComponent<SpriteHolder>();
        }
        
        public GlowAnimation AddMoonGlow()
        {
            return AddGlow("moonGlow");
        }

        public GlowAnimation AddGlow(string glowName = "none")
        {
            // "none" is the default, so passing it explicitly also triggers random selection.
            if (glowName == "none")
            {
                string[] glowPatterns = {"starGlow0_", "starGlow1_", "starGlow2_"};
                glowName = glowPatterns[UnityEngine.Random.Range(0, glowPatterns.Length)];
            }
            Sprite[] sprites = _spriteHolder.GetSpritesWithPattern(glowName);
            GameObject go = Instantiate(_glowPrefab);
            GlowAnimation glow = go.GetComponent<GlowAnimation>();
            glow.Init(sprites);
            return glow;
        }

        
    }
}
