/*
 * On Start, replaces the object's mesh with a two-sided copy. Every vertex is duplicated with a
 * flipped normal, and every triangle is duplicated against those copies with reversed winding, so
 * the surface renders from both sides.
 */
using UnityEngine;

namespace Shop
{
	public class MakeGlassDoubleFaced : MonoBehaviour
	{
		void Start()
		{
			Mesh mesh = GetComponent<MeshFilter>().mesh;
			Vector3[] vertices = mesh.vertices;
			Vector2[] uvs = mesh.uv;
			Vector3[] normals = mesh.normals;
			int vlength = vertices.Length;

			Vector3[] vertices_Flipped = new Vector3[vlength * 2];
			Vector2[] uvs_Flipped = new Vector2[vlength * 2];
			Vector3[] normals_Flipped = new Vector3[vlength * 2];

			for (int i = 0; i < vlength; i++)
			{
				vertices_Flipped[i] = vertices_Flipped[i + vlength] = vertices[i];
				uvs_Flipped[i] = uvs_Flipped[i + vlength] = uvs[i];
				// Only the second half's normals are negated; positions and UVs are the same in
				// both halves.
				normals_Flipped[i] = normals[i];
				normals_Flipped[i + vlength] = -normals[i];
			}

			int[] triangles = mesh.triangles;

			int tlegth = triangles.Length;

			int[] triangles_Flipped = new int[tlegth * 2];

			for (int i = 0; i < tlegth; i += 3)
			{
				triangles_Flipped[i] = triangles[i];
				triangles_Flipped[i + 1] = triangles[i + 1];
				triangles_Flipped[i + 2] = triangles[i + 2];

				int outsideIndex = i + tlegth;
				// Swapping the last two indices reverses the winding: triangle (0,1,2) in a
				// 4-vertex mesh becomes (4,6,5).
				triangles_Flipped[outsideIndex] = triangles[i] + vlength;
				triangles_Flipped[outsideIndex + 2] = triangles[i + 1] + vlength;
				triangles_Flipped[outsideIndex + 1] = triangles[i + 2] + vlength;
			}


			mesh.vertices = vertices_Flipped;
			mesh.uv = uvs_Flipped;
			mesh.normals = normals_Flipped;
			mesh.triangles = triangles_Flipped;
		}
	}
}
