/*
 * Places randomly chosen decoration prefabs on marker transforms inside a spawned object, and
 * scatters stars across a chosen area sprite. DecorateObject collects every descendant whose name
 * contains "_put" through the recursive FindDecorationPoints, shuffles them, and passes up to the
 * requested count to AddDecorationToPoint. That method instantiates the prefab, registers its
 * BirdBehavior with the game model and randomizes flip and scale. DecorateStarArea picks one
 * direct child whose name contains "StarArea", and PlaceStarsInArea fills its sprite bounds with
 * stars from the game view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MoonRider
{
    public class DecorationFactory : SingletonKTBehavior<DecorationFactory>
    {
        public GameObject[] _decorationPrefabs;
        
        public void Init()
        {
        }

        /// <summary>
        /// Depth-first: children are visited before the node itself, so allFound ends up in
        /// post-order. The node passed in is checked too, so the root can match. Duplicates are not
        /// filtered, and allFound must already be a list.
        /// </summary>
        public void FindDecorationPoints(string nameToFind, Transform parent, ref List<Transform> allFound)
        {
            if (parent.childCount > 0)
            {
                foreach (Transform child in parent)
                {
                    FindDecorationPoints(nameToFind, child, ref allFound);
                }
            }

            if (parent.name.Contains(nameToFind))
            {
                allFound.Add(parent);
            }
        }

        public void AddDecorationToPoint(GameObject dec, Transform pnt)
        {
            // The marker is activated and its own sprite hidden, so it serves only as an anchor
            // for the instantiated child.
            pnt.gameObject.SetActive(true);
            var sprRen = pnt.GetComponent<SpriteRenderer>();
            if (sprRen != null)
            {
                sprRen.enabled = false;
            }

            GameObject newDecoration = Instantiate(dec, pnt);
            // Each prefab in _decorationPrefabs is expected to carry a BirdBehavior; without one,
            // bird is null and Init throws.
            BirdBehavior bird = newDecoration.GetComponent<BirdBehavior>();
            bird.Init();
            MRGameModel.instance._birdBehaviors.Add(bird);
            newDecoration.transform.localPosition = Vector3.zero;
            // Half the time the x scale is negated to mirror the decoration.
            if (UnityEngine.Random.value > .5f)
            {
                newDecoration.transform.localScale = Vector3.Scale(new Vector3(-1f, 1f, 1f), newDecoration.transform.localScale);
            }

            // Each axis gets its own random factor, so x and y can differ; z stays at 1.
            MinMax scaleBump = new MinMax(.8f, 1f);
            newDecoration.transform.localScale = Vector3.Scale(newDecoration.transform.localScale, new Vector3(scaleBump.GetRandom(), scaleBump.GetRandom(), 1f));
        }

        public void DecorateObject(GameObject obj, int numDecorations)
        {
            if (numDecorations == 0)
            {
                return;
            }

            List<Transform> allPoints = new List<Transform>();
            FindDecorationPoints("_put", obj.transform, ref allPoints);
            // Shuffling first makes the loop below use distinct random points; if fewer points
            // exist than requested, it returns after using them all.
            allPoints = CollectionUtils.Shuffle(allPoints);
            for (int i = 0; i < numDecorations; i ++)
            {
                if (allPoints.Count <= i)
                {
                    return;
                }

                // The prefab choice is independent for each point, so the same prefab can repeat;
                // the integer Random.Range excludes the upper bound.
                int decorationIndex = UnityEngine.Random.Range(0, _decorationPrefabs.Length);
                AddDecorationToPoint(_decorationPrefabs[decorationIndex], allPoints[i]);
            }

        }

        public void DecorateStarArea(GameObject newHouse)
        {
            List<Transform> starAreaPoints = new List<Transform>();
            // Only direct children are scanned here, unlike the recursive point search.
            foreach (Transform child in newHouse.transform)
            {
                if (child.name.Contains("StarArea"))
                {
                    starAreaPoints.Add(child);
                }
            }

            if (starAreaPoints.Count > 0)
            {
                PlaceStarsInArea(.05f, starAreaPoints[UnityEngine.Random.Range(0, starAreaPoints.Count)]);
            }
        }

        public void PlaceStarsInArea(float density, Transform areaTransform)
        {
            // Renderer bounds are axis-aligned in world space, so the rotation is zeroed while
            // reading them to get the unrotated size, then restored.
            SpriteRenderer ren = areaTransform.GetComponent<SpriteRenderer>();

            // hack to get bounds to work
            Vector3 startRot = areaTransform.eulerAngles;
            areaTransform.eulerAngles = Vector3.zero;
            Bounds b = ren.bounds;
            areaTransform.eulerAngles = startRot;

            // Extents are half-sizes, so this is half the true area, which is 4·x·y. Example:
            // extents 1 by 0.5 give 1, and with density .05 the next line makes ceil(1·2500·.05) =
            // 125 stars.
            float squareUnits = b.extents.x * b.extents.y * 2f;

            int numStars = Mathf.CeilToInt(squareUnits * 2500f * density);
            // Stars stay within 80% of the half-extents around the center; TransformDirection then
            // rotates each offset to match the area's orientation.
            MinMax xRange = new MinMax(-b.extents.x * .8f, b.extents.x * .8f);
            MinMax yRange = new MinMax(-b.extents.y * .8f, b.extents.y * .8f);
            for (int i = 0; i < numStars; i ++)
            {
                GameObject star = MRGameView.instance.MakeNewStar(StarState.IN_HOUSE);
                Vector3 positionAdjustment = new Vector3(xRange.GetRandom(), yRange.GetRandom(), 0f);
                positionAdjustment = areaTransform.TransformDirection(positionAdjustment);
                star.transform.position = areaTransform.position + positionAdjustment;
            }
        }
    }
}
