/*
 * Waits for the Space key, then hides the sprite and spawns one block per texture pixel, each
 * tinted with that pixel's color and placed where the pixel sat. Each block runs its own
 * coroutine. It drifts outward and downward while spinning, and is destroyed after a random life
 * of 0.25 to 1 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MEC;

public class SpriteExploder : KTBehavior {

    public GameObject _pixelBlock;

    IEnumerator Start() {
        while (!Input.GetKeyDown(KeyCode.Space)) {
            yield return null;
        }
        Explode();
    }

    public void Explode() {
        SpriteRenderer sRenderer = GetComponent<SpriteRenderer>();
        
        sRenderer.enabled = false;
        Bounds bounds = sRenderer.bounds;
        Texture2D texture = sRenderer.sprite.texture;
        // World width of one texture pixel. For example, a 2-unit-wide sprite on a 64-pixel
        // texture gives 0.03125.
        float spriteUnitSize = ((bounds.extents.x*2) / texture.width);	
        Color[] colors = texture.GetPixels();
 
        for (int x = 0; x < texture.width; x++) {
            for (int y = 0; y < texture.height; y++) {
                // Offsets are measured from the sprite's center, so pixel (0,0) sits at
                // (-extents.x, -extents.y).
                Vector3 loc = new Vector2(
                    (float)x*spriteUnitSize-bounds.extents.x,
                    (float)y*spriteUnitSize-bounds.extents.y
                );
				GameObject soul;
	                soul = Instantiate(_pixelBlock) as GameObject;
	                SpriteRenderer bRenderer = soul.GetComponent<SpriteRenderer>();
	                // GetPixels is row by row from the bottom row, so pixel (x,y) sits at index
	                // y*width+x.
	                bRenderer.color = colors[y * texture.width + x];
					soul.transform.parent = transform;
					soul.transform.localPosition = loc;
					Timing.RunCoroutine(ExplodeBlock(bRenderer));
				
            }
        }
    }

    IEnumerator<float> ExplodeBlock(SpriteRenderer bRenderer) {
        float life = Random.Range(0.25f, 1.0f);
		// Pushed outward from the center in proportion to life, plus random jitter. x is then
		// scaled by 4 to spread the blocks sideways, and z is flattened.
		Vector3 destination = bRenderer.transform.localPosition + (bRenderer.transform.localPosition.normalized * life) * 0.1f;
		destination += VectorUtils.GetRandomDirections(new Vector3(Random.value, Random.value, Random.value)) * 0.1f;
		destination.x *= 4;
		destination.z = 0.0f;
		
		float rotation = Random.Range(-100.0f, 100.0f);
		
        while (life > 0) {
            life -= Time.deltaTime;
            // Moves 0.5% of the remaining gap each frame. Lowering the target by 1 unit per second
            // makes the blocks fall.
            bRenderer.transform.localPosition = Vector3.Lerp(bRenderer.transform.localPosition, destination, 0.005f);
			destination.y -= Time.deltaTime;
			bRenderer.transform.Rotate(0, 0, rotation * Time.deltaTime);
            yield return Timing.WaitForOneFrame;
        }
        Destroy(bRenderer.gameObject);
    }

}
