/*
 * A maze level in which the finger drags a physics body through walls, and touching any wall
 * restarts the level. OnStartLevel walks the Maze hierarchy to register every sprite as a wall,
 * giving sprites without a BoxCollider2D a trigger collider that reports back here. It also
 * initialises the spinning and moving wall parts. Active_Update moves the finger body to the touch
 * point and re-arms _canHitWall. HitMazeWallTrigger handles a wall contact by asking the
 * controller for a reset. OnReset restarts the spinners and movers.
 */
using MEC;
using System.Collections.Generic;
using UnityEngine;

namespace CatchMe
{
    public class Chasable_Maze : Chasable_Debug
    {
        private Transform _mazeParent;
        private List<SpriteRenderer> _mazeRenderers;
        private List<TransformData> _mazePositions;

        private List<Transform> _mazeTransforms;

        private List<BoxCollider2D> _mazeColliders;

        private Rigidbody2D _playerFingerBody;

        private WaypointMover[] _movers;
        private MazeWallSpinner[] _spinners;

        public override void OnStartLevel()
        {
            _mazeParent = transform.Find("Maze");
            _playerFingerBody = transform.Find("FingerBody").GetComponent<Rigidbody2D>();
            _mazeRenderers = new List<SpriteRenderer>();
            _mazePositions = new List<TransformData>();

            _mazeTransforms = new List<Transform>();

            _mazeColliders = new List<BoxCollider2D>();

            // Must run before the base call and before the finger body is recentred, so the walls
            // are registered first.
            RecursivelyDiscover(_mazeParent);

            _spinners = transform.GetComponentsInChildren<MazeWallSpinner>();
            _movers = transform.GetComponentsInChildren<WaypointMover>();

            foreach (var spin in _spinners) spin.Init();
            foreach (var mov in _movers) mov.Init();

            base.OnStartLevel();

            // Puts the finger body back at the level origin, so it does not begin inside a wall.
            _playerFingerBody.transform.localPosition = Vector3.zero;
        }

        private bool _canHitWall;

        public void HitMazeWallTrigger(Collider2D coll)
        {
            // Contacts during the first two updates are ignored. One contact clears _canHitWall,
            // so each active frame reports at most one wall.
            if (_updates < 2) return;
            if (!_canHitWall) return;

            print("Hit wall: " + coll.transform.name);
            _canHitWall = false;
            CMController.instance.OnForceResetLevel();
        }

        public override void Active_Update(Vector2 position)
        {
            _canHitWall = true;

            Vector3 newPos = new Vector3(position.x, position.y, 0f);
            Vector3 worldPos = _mainCamera.ScreenPointToRay(newPos).GetPoint(0f);

            UpdatePlayerDelta(position);

            _playerFingerBody.transform.position = new Vector3(worldPos.x, worldPos.y, 0);
        }

        private void RecursivelyDiscover(Transform parent)
        {
            var parentRenderer = parent.GetComponent<SpriteRenderer>();
            // Objects named with _noCollide are skipped, but their children are still searched
            // below.
            if (parent.name.Contains("_noCollide"))
            {
                //don't add.
            }
            else if (parentRenderer != null)
            {
                _mazeTransforms.Add(parentRenderer.transform);
                // Sets local z to 0 so the wall lies in the same plane as the finger body.
                parentRenderer.transform.localPosition = new Vector3(parentRenderer.transform.localPosition.x, parentRenderer.transform.localPosition.y, 0);
                _mazeRenderers.Add(parentRenderer);
                _mazePositions.Add(TransformUtils.CopyData(parent));

                var collider = parentRenderer.GetComponent<BoxCollider2D>();
                // A BoxCollider2D that already exists is kept as it is, and no MazeWallTrigger is
                // added to it.
                if (collider == null)
                {
                    collider = parentRenderer.gameObject.AddComponent<BoxCollider2D>();
                    collider.isTrigger = true;
                    var trig = parentRenderer.gameObject.AddComponent<MazeWallTrigger>();
                    trig.Init(this);
                }
                _mazeColliders.Add(collider);
            }

            for (int i = 0; i < parent.childCount; i++)
            {
                RecursivelyDiscover(parent.GetChild(i));
            }
        }

        public override void OnReset() {
            // Go(true) runs for every spinner and mover on each reset.
            foreach (var spin in _spinners) spin.Go(true);
            foreach (var mov in _movers) mov.Go(true);
            base.OnReset();
        }
    }
}
