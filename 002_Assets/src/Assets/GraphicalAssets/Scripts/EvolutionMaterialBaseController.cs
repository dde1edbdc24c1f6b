/*
 * Holds an evolution material's data together with the name label, note label and background
 * sprite used to show it; its Unity callbacks do nothing with them.
 */
using UnityEngine;

public class EvolutionMaterialBaseController : MonoBehaviour
{
    public EvolutionMaterialData materiaData;
    public UILabel nameLabel;
    public UILabel noteLabel;
    public UISprite materialBckground;
    

    void Awake()
    {
        
    }

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    /// <summary>
    /// OnEnable
    /// </summary>
    void OnEnable()
    {
        
    }

    void OnDisable()
    {
        
    }
}
