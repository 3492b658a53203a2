/*
 * An edit-mode-capable tile view that rebuilds its mesh on demand and marks blocked tiles with
 * overlay quads. Build stores the hex, replaces any earlier mesh and applies the material. It
 * deactivates the object when LayerData puts the hex on a hidden layer. BuildIndicators then adds
 * or removes the non-traversable and no-line-of-sight quads to match the hex's current flags, so
 * Build can be called again after the hex changes.
 */
using System;
using UnityEngine;


	[RequireComponent(typeof(MeshRenderer))]
	[RequireComponent(typeof(MeshFilter))]
	[ExecuteInEditMode]
	public class HexMesh : MonoBehaviour {

		private GameObject traversableIndicator;
		private GameObject lineOfSightIndicator;

		public Hex Hex { get; private set; }
	
		/// <summary>
		/// Ensure the gameobject is set correctly
		/// </summary>
		public void Awake()
		{
			gameObject.layer = LayerMask.NameToLayer("Hex");
			gameObject.tag = "Hex";
		}

		public void Build(Hex hex, HexData hexData, LayerData layerData, Material hexMat, Material travMat, Material losMat)
		{
			Hex = hex;

			MeshFilter meshFilter = GetComponent<MeshFilter>();
		
			// clean up left over stuff
			if (meshFilter.sharedMesh != null)
				DestroyImmediate(meshFilter.sharedMesh);

			var hexMeshBuilder = new HexMeshBuilder(hexData);

			meshFilter.sharedMesh = hexMeshBuilder.CreateMesh(Hex, "HexMesh");

			MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
			meshRenderer.sharedMaterial = hexMat;

			if (layerData != null)
			{
				// establish initial state
				int layerID = layerData.GetHexLayerID(Hex.id);
				// A result of -1 skips the check and leaves the active state unchanged; a visible
				// layer re-activates an object hidden by an earlier Build.
				if (layerID != -1)
				{
					bool hide = layerData.IsHiddenLayer(layerID);

					gameObject.SetActive(!hide);
				}
			}

			BuildIndicators(travMat, losMat);
		}

		private void BuildIndicators(Material travMat, Material losMat)
		{
			// Each flag is reconciled against its existing quad: a quad is created only when the
			// flag is false and none exists, and destroyed once the flag is true.
			if (traversableIndicator == null)
			{
				// need?
				if (!Hex.traversable)
					traversableIndicator = CreateIndicator("Traversable", 0.02f, travMat);
			}
			else
			{
				// need?
				if (Hex.traversable)
				{
					DestroyImmediate(traversableIndicator);
					traversableIndicator = null;
				}
			}

			if (lineOfSightIndicator == null)
			{
				if (!Hex.los)
					lineOfSightIndicator = CreateIndicator("LOS", 0.04f, losMat);
			}
			else
			{
				if (Hex.los)
				{
					DestroyImmediate(lineOfSightIndicator);
					lineOfSightIndicator = null;
				}
			}
		}

		private GameObject CreateIndicator(string name, float offset, Material mat)
		{
			GameObject indicator = new GameObject(name);

			// paranoia
			indicator.hideFlags = HideFlags.DontSave;
			indicator.transform.parent = transform;

			// Offsets of 0.02 and 0.04 put the two quads at different heights so they do not share
			// a plane; the position is set in world space from the tile's own position.
			Vector3 pos = transform.position;
			pos.y += offset;
			indicator.transform.position = pos;

			// quad
			MeshFilter meshFilter = indicator.AddComponent<MeshFilter>();

			meshFilter.hideFlags = HideFlags.HideInInspector;
			RectangleMeshBuilder builder = new RectangleMeshBuilder();
			meshFilter.sharedMesh = builder.CreateMesh(1.5f, String.Empty);

			MeshRenderer renderer = indicator.AddComponent<MeshRenderer>();

			renderer.hideFlags = HideFlags.HideInInspector;
			renderer.sharedMaterial = mat;

			return indicator;
		}
}
