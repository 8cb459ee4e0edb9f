/*
 * Drives the water particles' sideways drift from FJGameModel's wind; Init must cache and start
 * the system before UpdateFlow is called.
 */
using DG.Tweening;
using MEC;
using UnityEngine;

namespace FrogJump
{
    public class WaterFlowEffect : KTBehavior
    {
        private ParticleSystem _particles;
        public MinMax _waterSpeedRange = new MinMax(-0.2f, 0.2f);

        public void Init() 
        {
            _particles = GetComponent<ParticleSystem>();
            _particles.Play();
        }

        public void UpdateFlow()
        {
            ParticleSystem.VelocityOverLifetimeModule particleVelocity = _particles.velocityOverLifetime;

            // (wind + 1) / 2 turns a wind of -1, 0 or 1 into 0, 0.5 or 1 as the point taken from
            // _waterSpeedRange.
            particleVelocity.x = _waterSpeedRange.GetLerped((SingletonKTBehavior<FJGameModel>.instance._currentWind + 1f) / 2f);
        }
    }
}
