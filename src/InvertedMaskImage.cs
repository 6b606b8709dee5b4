using UnityEngine;
using UnityEngine.UI;

public class InvertedMaskImage : Image {

    public override Material materialForRendering {
        get {
            Material material = new Material(base.materialForRendering);
            // NotEqual inverts the mask, so this image draws only where the mask stencil isn't
            // set.
            material.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.NotEqual);
            return material;
        }
    }

}
