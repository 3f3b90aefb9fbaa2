/*
 * Keeps a list of line vertices that callers resize, give widths to and move. After the scene
 * renders, it draws consecutive points as GL line segments with the given material. The Vertices
 * property returns the list itself, so callers can change positions through it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A line through a list of points, one CustomLineVertex a point, drawn with GL after the scene.
/// </summary>
public class CustomLineRenderer : MonoBehaviour
{
    public Material LineMaterial;

    private readonly List<CustomLineVertex> _vertices = new List<CustomLineVertex>();

    public List<CustomLineVertex> Vertices
    {
        get { return _vertices; }
    }

    /// <summary>
    /// Removes from the end or appends new vertices, so the vertices that remain keep their
    /// positions.
    /// </summary>
    public void SetVertexCount(int count)
    {
        while (_vertices.Count > count)
        {
            _vertices.RemoveAt(_vertices.Count - 1);
        }
        while (_vertices.Count < count)
        {
            _vertices.Add(new CustomLineVertex());
        }
    }

    public void SetWidth(float start, float end)
    {
        for (int i = 0; i < _vertices.Count; i++)
        {
            // Widths are spread linearly along the line; for example, three vertices with start 1
            // and end 0 get 1, 0.5 and 0. A single vertex gets start.
            _vertices[i].width = _vertices.Count > 1 ? Mathf.Lerp(start, end, (float)i / (_vertices.Count - 1)) : start;
        }
    }

    public void SetPosition(int index, Vector3 position)
    {
        _vertices[index].position = position;
    }

    private void OnRenderObject()
    {
        // Needs at least two points and a material; otherwise nothing is drawn.
        if (_vertices.Count < 2 || LineMaterial == null)
        {
            return;
        }

        LineMaterial.SetPass(0);
        GL.PushMatrix();
        GL.Begin(GL.LINES);
        // GL.LINES takes pairs, so each segment is sent as its own two vertices; n points give n−1
        // segments.
        for (int i = 0; i + 1 < _vertices.Count; i++)
        {
            GL.Vertex(_vertices[i].position);
            GL.Vertex(_vertices[i + 1].position);
        }
        GL.End();
        GL.PopMatrix();
    }
}
