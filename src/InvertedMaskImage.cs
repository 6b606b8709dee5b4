using UnityEngine;
using UnityEngine.UI;

public class InvertedMaskImage : Image {

    private Material _baseMaterial;
    private Material _material;

    public override Material materialForRendering {
        get {
            // One copy is kept and made anew only when the base material changes, so a read
            // doesn't leave another material behind.
            Material baseMaterial = base.materialForRendering;
            if (_material == null || _baseMaterial != baseMaterial) {
                if (_material != null) {
                    Destroy(_material);
                }
                _baseMaterial = baseMaterial;
                _material = new Material(_baseMaterial);
                // NotEqual inverts the mask, so this image draws only where the mask stencil isn't
                // set.
                _material.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.NotEqual);
            }
            return _material;
        }
    }

}
