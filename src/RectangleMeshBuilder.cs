using UnityEngine;

/// <summary>
/// Class for creating rectangle meshes.
/// </summary>
public class RectangleMeshBuilder {
	/// <summary>
	/// Create a rectangle-like mesh based on size and a name.
	/// </summary>
	public Mesh CreateMesh(float size, string name = "") {
		var mesh = new Mesh();
		mesh.name = name;

		mesh.vertices = CreateVertices(size);
		mesh.uv = CreateUV();
		mesh.triangles = CreateTriangles();

		// Normals are recalculated after the triangles are set, since they are derived from them.
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		// Optimize may reorder vertices and indices.
		mesh.Optimize();

		return mesh;
	}

	/// <summary>
	/// Create a rectangle-denote mesh based on size, region in the sprite-atlas and a name. 
	/// </summary>
	public Mesh CreateMesh(float size, Rect rect, string name = "") {
		var mesh = new Mesh();
		mesh.name = name;

		mesh.vertices = CreateVertices(size);
		mesh.uv = CreateUV(rect);
		mesh.triangles = CreateTriangles();

		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		mesh.Optimize();

		return mesh;
	}

  /// <summary>
  /// Create a double-sided rectangle-like mesh based on size and a name.
  /// </summary>
  public Mesh CreateDoubleSidedMesh(float size, string name = "") {
    var mesh = new Mesh();
    mesh.name = name;

    mesh.vertices = Duplicate(CreateVertices(size));
    mesh.uv = Duplicate(CreateUV());
    mesh.triangles = CreateDoubleSidedTriangles();

    mesh.RecalculateNormals();
    mesh.RecalculateBounds();
    mesh.Optimize();

    return mesh;
  }

  /// <summary>
  /// Create a double-sided rectangle-denote mesh based on size, region in the sprite-atlas and a name. 
  /// </summary>
  public Mesh CreateDoubleSidedMesh(float size, Rect rect, string name = "") {
    var mesh = new Mesh();
    mesh.name = name;

    mesh.vertices = Duplicate(CreateVertices(size));
    mesh.uv = Duplicate(CreateUV(rect));
    mesh.triangles = CreateDoubleSidedTriangles();

    mesh.RecalculateNormals();
    mesh.RecalculateBounds();
    mesh.Optimize();

    return mesh;
  }


	#region Private Methods
	/// <summary>
	/// Generate mesh points from a set-size origin. The origin is the mid-point.
	/// </summary>
	/// <returns>An array of Vector3's.</returns>
	/// <param name="size">A square's centroid. E.g. a quad with (-1,-1),(1,1) has size 1 and center 0.</param>
	private Vector3[] CreateVertices(float size) {
		// A flat square in the XZ plane, 2*size wide. For size 1 it spans -1 to 1. The 0.01 lift
		// keeps it just above y = 0 so it does not z-fight with the surface below.
		var vertices = new Vector3[4];
		vertices[0] = new Vector3(-size, 0.01f, -size);
		vertices[1] = new Vector3(size, 0.01f, -size);
		vertices[2] = new Vector3(-size, 0.01f, size);
		vertices[3] = new Vector3(size, 0.01f, size);
		return vertices;
	}
	/// <summary>
	/// Generate a normal set of UVs going from 0.0->1.0
	/// </summary>
	private Vector2[] CreateUV() {
		// Index order matches CreateVertices: 0 at (-x,-z), 1 at (+x,-z), 2 at (-x,+z), 3 at
		// (+x,+z).
		var uvs = new Vector2[4];
		uvs[0] = new Vector2(0f, 0f);
		uvs[1] = new Vector2(1f, 0f);
		uvs[2] = new Vector2(0f, 1f);
		uvs[3] = new Vector2(1f, 1f);
		return uvs;
	}
	/// <summary>
	/// Generate a rectangle-denoted portion of a sprite-atlas.
	/// </summary>
	private Vector2[] CreateUV(Rect rect) {
		var uvs = new Vector2[4];
		// The rect is in normalized atlas coordinates, so (0,0,0.5,0.5) maps to the lower-left
		// quarter.
		uvs[0] = new Vector2(rect.xMin, rect.yMin);
		uvs[1] = new Vector2(rect.xMax, rect.yMin);
		uvs[2] = new Vector2(rect.xMin, rect.yMax);
		uvs[3] = new Vector2(rect.xMax, rect.yMax);
		return uvs;
	}
	/// <summary>
	/// Create triangles (faces) for mesh.
	/// </summary>
	private int[] CreateTriangles() {
		// We use two triangles, of three vertexes each to denote a rectangle
		var triangles = new int[6];

		// sets first triangle from top left vertex and moving clock-wise
		triangles[0] = 0;
		// With winding 0,2,1 and 1,2,3, the front face points toward +y.
		triangles[1] = 2;
		triangles[2] = 1;
		// sets second triangle from bottom right vertex and moving counter clock-wise
		triangles[3] = 1;
		triangles[4] = 2;
		triangles[5] = 3;
		return triangles;
	}

  private int[] CreateDoubleSidedTriangles() {
    // We use two triangles, of three vertexes each to denote a rectangle
    var triangles = new int[12];

    // sets first triangle from top left vertex and moving clock-wise
    triangles[0] = 0;
    // The first six indices are the same front face as in CreateTriangles.
    triangles[1] = 2;
    triangles[2] = 1;
    // sets second triangle from bottom right vertex and moving counter clock-wise
    triangles[3] = 1;
    triangles[4] = 2;
    triangles[5] = 3;
    //// back vertices
    // sets first triangle from top left vertex and moving clock-wise
    triangles[6] = 4;
    // The same triangles with reversed winding face -y, so the square renders from both sides. The
    // duplicated vertices get their own normals, so both sides are lit.
    triangles[7] = 5;
    triangles[8] = 6;
    // sets second triangle from bottom right vertex and moving counter clock-wise
    triangles[9] = 5;
    triangles[10] = 7;
    triangles[11] = 6;
    return triangles;
  }

  private static T[] Duplicate<T>(T[] source) {
    var result = new T[source.Length * 2];
    source.CopyTo(result, 0);
    source.CopyTo(result, source.Length);
    return result;
  }
	#endregion
}
