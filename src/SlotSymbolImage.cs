/*
 * Shrinks and warps a UI image by how far its local y position is from zero, pulling two corner
 * vertices toward the centre line; the geometry is rebuilt every frame so the effect follows the
 * image as it moves.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class SlotSymbolImage : Image
{
    private float _distortionAmount = 5f;

	public SlotSymbolImage()
	{
	}

	protected override void OnPopulateMesh(Mesh toFill)
	{
        base.OnPopulateMesh(toFill);
        var vertices = toFill.vertices.ToList();
        bool isAboveCentre = base.rectTransform.localPosition.y > 0;
        // Within 30 units of centre t is 0. It rises to 1 at 130 units; for example, y = 80 gives
        // t = 0.5, scale 0.975 and distortion 2.5.
        var t = Mathf.Clamp01((Mathf.Abs(this.rectTransform.localPosition.y) - 30)/100);
        this.rectTransform.localScale = Vector3.one * (1 - 0.05f * t);
        var distortion = _distortionAmount * t;
        if(isAboveCentre){
            movePoint(vertices, 1, new Vector2(distortion * 0.5f, -distortion));
            movePoint(vertices, 2, new Vector2(-distortion * 0.5f, -distortion));
        }else{
            movePoint(vertices, 0, new Vector2(distortion * 0.5f, distortion));
            movePoint(vertices, 3, new Vector2(-distortion * 0.5f, distortion));
        
        }
        toFill.vertices = vertices.ToArray();
	}

    void Update()
    {
        // Forces OnPopulateMesh to run again each frame, so scale and distortion keep up with
        // position changes.
        this.UpdateGeometry();
    }

    /// <summary>
    /// Vector3 is a struct, so the changed copy has to be written back into the list at the same
    /// index.
    /// </summary>
    void movePoint(List<Vector3> vertices, int index, Vector2 offset)
    {
        var pos = vertices[index];
        pos += new Vector3(offset.x, offset.y, 0);
        vertices.RemoveAt(index);
        vertices.Insert(index, pos);
    }
}
