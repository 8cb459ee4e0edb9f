/*
 * A spot in a level that carries a desirability score and a walkable flag. It can hand out random
 * points that lie inside its polygon collider and also inside the level's item x and y ranges.
 * Init decides whether the spot is simple, meaning it has no SpriteRenderer, polygon or box
 * collider. For a simple spot, and whenever sampling fails, GetRandomPosition returns the
 * transform's position.
 */
using UnityEngine;
using Input = UnityEngine.Input;

namespace DinoFinder
{
    public class Destination : KTBehavior {
       
        [HideInInspector]public int _desirability;
        [HideInInspector]public bool _walkable;
        [HideInInspector]public  Bounds _bounds;
        private  DFLevel _currentLevel;
        private Vector2[] _colliderPoints;
        private PolygonCollider2D _collider;
        private BoxCollider2D _collider2;
        
        private bool simple;
        public void Init(DFLevel curr, int desirability, bool walkable){
            _currentLevel = curr;
            _desirability = desirability;
            _walkable = walkable;
            SpriteRenderer sr = GetComponent<SpriteRenderer>();            
            _collider = GetComponent<PolygonCollider2D>();
            _collider2 = GetComponent<BoxCollider2D>();
            if(sr == null && _collider == null && _collider2 == null){
                simple = true;
            } 
            else{ 
                // Reads sr.bounds, or the collider's bounds when there is no SpriteRenderer.
                _bounds = sr != null ? sr.bounds : (_collider != null ? _collider.bounds : _collider2.bounds);
            }
        }

        public Vector3 GetRandomPosition(){
            
            Vector3 finalRet = transform.position;
            if(!simple){
                // Only a polygon collider gets sampling. Spots with only a sprite or a box
                // collider fall through to the transform position.
                if(_collider != null){
                    // Up to 30 samples are tried. If none passes, the fallback below is used.
                    int trys = 0, ubound = 30;
                    // The radius is the larger extent, so bounds extents of 2 by 1 give a sampling
                    // circle of radius 2.
                    float range = _collider.bounds.extents.x;
                    if(range < _collider.bounds.extents.y){ range = _collider.bounds.extents.y; }
                    for(;trys<ubound;trys++){
                        // The sample is taken in local space. It is moved to world space for the
                        // level range checks, but the raw local point is tested against the
                        // collider's local points.
                        Vector2 pos2 = UnityEngine.Random.insideUnitCircle * range;
                        Vector3 pos = transform.TransformPoint(pos2);
                        bool xIn = _currentLevel._itemXRange.IsInRange(pos.x);
                        bool yIn = _currentLevel._itemYRange.IsInRange(pos.y);
                        bool lIn = false;
                        if(_collider){
                            lIn = VectorUtils.ContainsPoint(_collider.points, pos2);
                        }
                        if(xIn && yIn && lIn){ return pos; }
                    }
                }
            }
            
            // Either the spot is simple, it has no polygon collider, or all tries missed.
            return finalRet;
        }
    }
}
