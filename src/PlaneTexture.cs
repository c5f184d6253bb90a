/*
 * Applies one livery to a plane: random body textures from its list on the first mesh renderer,
 * plus an optional decal on the child named body_decal.
 */
using UnityEngine;

public class PlaneTexture : MonoBehaviour
{
    public Agency               Agency;
    public EFlightType          FlightType;
    [Header("Plane Body")]
    public Texture2D[]          Textures;
    [Header("Decal")]
    public Material             bodyDecalMaterial;

    private MeshRenderer        bodyDecalMesh = null;


    public void Activate(Plane xPlane)
    {
        // Find mesh renderer to apply decal
        bodyDecalMesh = xPlane.transform.FindDeepChild<MeshRenderer>("body_decal");

        MeshRenderer[] aRenderers = xPlane.GetComponentsInChildren<MeshRenderer>(true);
        foreach (MeshRenderer xRenderer in aRenderers)
        {
            Material[] aMaterials = xRenderer.materials;
            foreach (Material xMat in aMaterials)
            {
                // Each material on that renderer gets its own random pick; integer Random.Range
                // excludes the upper bound, so any index in the array can come out.
                xMat.SetTexture("_MainTex", Textures[Random.Range(0, Textures.Length)]);
            }

            // Stops after the first renderer found, so only that renderer receives body textures.
            break;
        }

        // Apply decal texture
        if (bodyDecalMesh != null)
        {
            // Without a decal material, the decal mesh is hidden rather than left showing an
            // earlier one.
            if (bodyDecalMaterial != null)
            {
                bodyDecalMesh.sharedMaterial = bodyDecalMaterial;
                bodyDecalMesh.gameObject.SetActive(true);
            }
            else
                bodyDecalMesh.gameObject.SetActive(false);
        }
    }
}
