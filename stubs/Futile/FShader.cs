// Replacement for the Futile 2D framework's FShader: a named shader whose Apply writes its values into a
// material when needsApply is set.
using UnityEngine;

public class FShader
{
    public string name;
    public Shader shader;
    public bool needsApply;

    public FShader(string name, Shader shader)
    {
        this.name = name;
        this.shader = shader;
    }

    public virtual void Apply(Material mat) { }
}
