/*
 * Tints a set list of renderers with one colour, either at start or whenever UpdateColor is
 * called, using the main colour or a named shader property.
 */
using UnityEngine;

public class SetColor : MonoBehaviour
{
    public Color color;
    public Renderer[] renderers;
    public string matProperty = "_Color";
    public bool setOnStart = true;

    // Use this for initialization
    void Start()
    {
        if ( setOnStart )
        {
            UpdateColor( color );
        }
    }

    public void UpdateColor( Color c )
    {
        color = c;
        for (int i = 0; i < renderers.Length; i++)
        {
            if( matProperty == "_Color" )
            {
                // Accessing material gives each renderer its own material instance, so other
                // objects that share the material keep their colour.
                renderers[i].material.color = color;
            }
            else
            {
                renderers[i].material.SetColor(matProperty, color);
            }
                
        }
    }
}
