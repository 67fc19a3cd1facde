/*
 * Wraps the Futile/Blur shader and writes the blur amount into the material's _BlurForce float
 * whenever the shader is applied.
 */
using UnityEngine;

public class FBlurShader : FShader
{
    float _blurAmount;


    public FBlurShader( float blurAmount ) : base ("BlurShader", Shader.Find("Futile/Blur"))
	{
        _blurAmount = blurAmount;
        needsApply = true;
	}


    public override void Apply(Material mat )
    {
        mat.SetFloat("_BlurForce", _blurAmount);
    }
    public float blurAmount
    {
        get
        {
            return _blurAmount;
        }
        set
        {
            // Equal values skip the flag, so reassigning the same amount triggers no re-apply.
            if (_blurAmount != value)
            {
                _blurAmount = value;
                needsApply = true;
            }

        }
    }
}
