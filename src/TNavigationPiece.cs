/*
 * Base class for navigation pieces, each a path that is sampled by distance along its length.
 * Subclasses supply the length, position, tangent, turn factor and save-data conversion. Shared
 * helpers use these to get the end points, draw debug lines and build point lists. A static
 * factory picks the concrete piece from the runtime type of a save-data object.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class TNavigationPiece
{
    //=========================================================================
    //=========================================================================
    public abstract float Length();
    public abstract Vector2 Position(float fOffset);
    public abstract Vector2 Tangent(float fOffset);
    public abstract float TurnFactor();
    //=========================================================================
    //=========================================================================
    public abstract void LoadData(object data);
    public abstract object GetSaveData();
    //=========================================================================
    //=========================================================================
    public Vector2 PositionStart()
    {
        return Position(0f);
    }

    public Vector2 PositionEnd()
    {
        return Position(Length());
    }

    public Vector2 TangentEnd()
    {
        return Tangent(Length());
    }
    //=========================================================================
    //=========================================================================
    public void Draw(Color xColor, float fY = 0f, float fStep = 0.25f, float fTime = 0f)
    {
        float fLength = Length();
        Vector2 vLast = Position(0f);
        Vector2 vNext;
        // fStep must be positive or this loop never ends.
        for (float f = 0f; f < fLength; f += fStep)
        {
            vNext = Position(f);
            Debug.DrawLine(eMath.Vec3D(vLast, fY), eMath.Vec3D(vNext, fY), xColor, fTime);
            vLast = vNext;
        }
        // The loop stops before fLength, so this last segment reaches the exact end point even
        // when the length is not a multiple of fStep.
        vNext = Position(fLength);
        Debug.DrawLine(eMath.Vec3D(vLast, fY), eMath.Vec3D(vNext, fY), xColor, fTime);
    }

    /// <summary>
    /// Appends to axPoint without clearing it, so points from several pieces can be chained into
    /// one list.
    /// </summary>
    public void CreatePoints(List<Vector3> axPoint, float fY = 0f, float fStep = 0.25f)
    {
        float fLength = Length();
        axPoint.Add(eMath.Vec3D(Position(0f), fY));
        // Pieces with a turn factor of zero or less are stored as just their start and end points;
        // only turning pieces get intermediate samples.
        if (TurnFactor() > 0f)
        {
            for (float f = 0; f < fLength; f += fStep)
            {
                axPoint.Add(eMath.Vec3D(Position(f), fY));
            }
        }
        axPoint.Add(eMath.Vec3D(Position(fLength), fY));
    }
    //=========================================================================
    // Some factory methods to load a TNavigationPiece from save data
    //=========================================================================
    public static TNavigationPiece CreateNavigationPiece(object saveData)
    {
        if (saveData != null)
        {
            if (saveData is NavigationLineData)
            {
                TNavigationPiece xPiece = new TNavigationLine();
                xPiece.LoadData(saveData);
                return xPiece;
            }
            else if (saveData is NavigationArcData)
            {

                TNavigationPiece xPiece = new TNavigationArc();
                xPiece.LoadData(saveData);
                return xPiece;
            }
        }
        // Returns null for null input or any save-data type other than line or arc data.
        return null;
    }
}
