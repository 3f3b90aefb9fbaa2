/*
 * Merges the meshes of the given child objects into one mesh on this object's MeshFilter. Each
 * child whose object has a Block below it first has all its vertices tinted with that Block's
 * ShapeColor. For each child it records where that child's vertices land in the merged mesh, hides
 * the child's renderer and enables its MeshCollider if it has one. Finally it replaces the old
 * mesh, shows the result, activates this object and empties the caller's dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

using VDConstants;
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class MeshMerger : MonoBehaviour
{
    /// <summary>
    /// Child key to {first, last} vertex index in the merged mesh, rebuilt by every
    /// CombineBlockMeshes call.
    /// </summary>
    public Dictionary<int, int[]> VerticesIndex { get; private set; }
    public void CombineBlockMeshes(Dictionary<int, GameObject> childs)
    {
        MeshFilter meshFilter;

        List<CombineInstance> combineList = new List<CombineInstance>();

        // Ranges follow the dictionary's enumeration order: meshes of 24 and then 8 vertices get
        // [0, 23] and [24, 31]. Children without a MeshFilter get no entry.
        int cursorVertices = 0;
        VerticesIndex = new Dictionary<int, int[]>();
        foreach (KeyValuePair<int, GameObject> child in childs)
        {
            meshFilter = child.Value.GetComponent<MeshFilter>();
            
            if (meshFilter != null)
            {
                CombineInstance combine = new CombineInstance();
                combine.mesh = meshFilter.sharedMesh;

                Block block = child.Value.GetComponentInChildren<Block>();

                if (block != null)
                {
                    // The colors are written into the shared mesh itself, so every object using
                    // that mesh shows them.
                    Mesh setupColorMesh = combine.mesh;
                    Vector3[] vertices = setupColorMesh.vertices;
                    
                    Color[] colors = new Color[vertices.Length];
                    for (int i = 0; i < vertices.Length; i++)
                    {
                        colors[i] = block.ShapeColor;
                    }

                    setupColorMesh.colors = colors;
                }
                
                // CombineMeshes applies this matrix to the child's vertices.
                combine.transform = meshFilter.transform.localToWorldMatrix;
                VerticesIndex.Add(child.Key, new int[] { cursorVertices, cursorVertices + combine.mesh.vertices.Length - 1 });
                cursorVertices += combine.mesh.vertices.Length;
                combineList.Add(combine);
                meshFilter.renderer.enabled = false;
                MeshCollider meshCollider = meshFilter.gameObject.GetComponent<MeshCollider>();
                if (meshCollider != null)
                    meshCollider.enabled = true;

            }
        }
        MeshFilter meshFilterGlobal = GetComponent<MeshFilter>();

        meshFilterGlobal.mesh.Clear();
        // The filter's own mesh is released before a new one takes its place.
        Destroy(meshFilterGlobal.mesh);

        meshFilterGlobal.mesh = new Mesh();
        meshFilterGlobal.mesh.CombineMeshes(combineList.ToArray());
        meshFilterGlobal.mesh.Optimize();

        meshFilterGlobal.renderer.enabled = true;
        transform.gameObject.SetActive(true);

        // Only the caller's dictionary is emptied; the child GameObjects stay in the scene.
        childs.Clear();
    }

}
