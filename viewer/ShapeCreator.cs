/*
 * Builds an extruded mesh from a 2D outline and measures outlines, reading the 2D y coordinate as
 * world z. Create removes repeated points and triangulates the top face at positionY +
 * extrudeHeight with Triangulator. It then adds a matching ring at positionY and joins the two
 * rings with side quads. It writes the result into the filter's mesh and returns its bounds
 * centre. GetShapeCenter and GetShapeSize scan the same axis-aligned bounding box of the points.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShapeCreator {

	public ShapeCreator() 
    {
        
	}

    public static Vector3 Create(ref MeshFilter meshFilter, ref Vector2[] shapePoints, float positionY, float extrudeHeight)
    {
        Mesh mesh = meshFilter.mesh;
        mesh.Clear();

        Dictionary<string, string> addedVertices = new Dictionary<string, string>();
        
        List<Vector2> verticesD2 = new List<Vector2>();
        List<Vector3> vertices = new List<Vector3>();
        List<int> faces = new List<int>();
        
        string key = string.Empty;
        foreach (Vector2 vertice in shapePoints)
        {
            // Points are matched by their text form, so a point that repeats an earlier one, such
            // as a closing copy of the first, adds no vertex.
            key = vertice.x.ToString() + ";" + vertice.y.ToString();
            if (!addedVertices.ContainsKey(key))
            {
                verticesD2.Add(new Vector2(vertice.x, vertice.y));
                vertices.Add(new Vector3(vertice.x, positionY + extrudeHeight, vertice.y));
                addedVertices.Add(key, string.Empty);
            }
        }
        addedVertices.Clear();

        // The top-face triangles index 0 to sideCount - 1, the top ring, because those vertices
        // were added first.
        Triangulator triangulator = new Triangulator(verticesD2.ToArray());
        faces.AddRange(triangulator.Triangulate());
        
        var sideCount = verticesD2.Count;

        // Bottom ring: vertex i + sideCount lies directly below top vertex i.
        foreach (Vector2 vertice in verticesD2)
            vertices.Add(new Vector3(vertice.x, positionY, vertice.y));

        // And then the sides

        //index of the first vertex of the current face
        for (int i = 0; i < sideCount; i++)
        {
            int idxFirstVertex = i;
            // The modulo wraps the last side back to vertex 0: with 4 points, i = 3 gives second
            // 0, third 7 and fourth 4.
            int idxSecondVertex = (idxFirstVertex + 1) % sideCount;

            int idxThirdVertex = idxFirstVertex + sideCount;
            int idxFourthVertex = idxSecondVertex + sideCount;
            // Each side quad is split into two triangles, and the point order of the outline
            // decides which way they face.
            faces.Add(idxFirstVertex);
            faces.Add(idxThirdVertex);
            faces.Add(idxFourthVertex);

            faces.Add(idxFirstVertex);
            faces.Add(idxFourthVertex);
            faces.Add(idxSecondVertex);
        }

        mesh.vertices = vertices.ToArray();
        mesh.triangles = faces.ToArray();

        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        mesh.Optimize();

        // The centre of the recalculated bounds, in the mesh's local space.
        return mesh.bounds.center;
    }

    #region Gets

    /// <summary>
    /// Return the center of the shape.
    /// </summary>
    /// <returns></returns>
    public static Vector3 GetShapeCenter(Vector2[] vertices, float positionY, float extrudeHeight)
    {
        // Minimum and maximum start from the first point, not from zero, so outlines lying wholly
        // at positive or negative coordinates are measured correctly.
        int i = 0;
        float shapeSmallestX = 0, shapeBiggestX = 0, shapeSmallestZ = 0, shapeBiggestZ = 0;

        foreach (Vector2 vertice in vertices)
        {
            if (i == 0)
            {
                shapeSmallestX = vertice.x;
                shapeBiggestX = vertice.x;
                shapeSmallestZ = vertice.y;
                shapeBiggestZ = vertice.y;
            }
            else
            {
                shapeSmallestX = vertice.x < shapeSmallestX ? vertice.x : shapeSmallestX;
                shapeBiggestX = vertice.x > shapeBiggestX ? vertice.x : shapeBiggestX;
                shapeSmallestZ = vertice.y < shapeSmallestZ ? vertice.y : shapeSmallestZ;
                shapeBiggestZ = vertice.y > shapeBiggestZ ? vertice.y : shapeBiggestZ;
            }
            i++;
        }
        // The points (2, 1) and (6, 5) give (4, positionY + extrudeHeight / 2, 3). An empty array
        // gives x and z of 0.
        return new Vector3(shapeSmallestX + (shapeBiggestX - shapeSmallestX) / 2f, positionY + (extrudeHeight / 2), shapeSmallestZ + (shapeBiggestZ - shapeSmallestZ) / 2f);
    }

    /// <summary>
    /// Return the size of the shape.
    /// </summary>
    /// <returns></returns>
    public static Vector2 GetShapeSize(Vector2[] vertices)
    {
        // The same bounding-box scan as GetShapeCenter.
        int i = 0;
        float shapeSmallestX = 0, shapeBiggestX = 0, shapeSmallestZ = 0, shapeBiggestZ = 0;

        foreach (Vector2 vertice in vertices)
        {
            if (i == 0)
            {
                shapeSmallestX = vertice.x;
                shapeBiggestX = vertice.x;
                shapeSmallestZ = vertice.y;
                shapeBiggestZ = vertice.y;
            }
            else
            {
                shapeSmallestX = vertice.x < shapeSmallestX ? vertice.x : shapeSmallestX;
                shapeBiggestX = vertice.x > shapeBiggestX ? vertice.x : shapeBiggestX;
                shapeSmallestZ = vertice.y < shapeSmallestZ ? vertice.y : shapeSmallestZ;
                shapeBiggestZ = vertice.y > shapeBiggestZ ? vertice.y : shapeBiggestZ;
            }
            i++;
        }
        // The points (2, 1) and (6, 5) give (4, 4). An empty array gives (0, 0).
        return new Vector2(shapeBiggestX - shapeSmallestX, shapeBiggestZ - shapeSmallestZ);
    }

    #endregion
}
