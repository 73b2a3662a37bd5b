/*
 * Juice and jam press that shows production visually: while it produces, juice meshes, juice
 * particles and a fresh-fruit object are switched on and tinted with the color of the product
 * being made. OnModelChanged looks up these parts in the current model, one juice set below level
 * 3 and two from level 3, before the base handler runs. Start and StopProductionAnimations extend
 * the base versions with SetAnimationsEnabled, which does nothing until the parts are found.
 */
using UnityEngine;
using System.Collections.Generic;

public class JuiceJamPress : QueuedProductionBuilding
{
    /// <summary>
    /// First juice set: the side juice mesh, its renderer and the Model/Emiter particles; at level
    /// 3 and above the mesh comes from Side2 instead.
    /// </summary>
    private Transform _juice1;
    private Transform _freshFruit1;
    private MeshRenderer _juice1Renderer;
    private ParticleSystem _juiceParticles1;
    /// <summary>
    /// Second juice set from Bucket2 and Emiter2, looked up only for level 3 and above.
    /// </summary>
    private Transform _juice2;
    private Transform _freshFruit2;
    private MeshRenderer _juice2Renderer;
    private ParticleSystem _juiceParticles2;
    
    /// <summary>
    /// Parts are found before base.OnModelChanged because ProductionBuilding.OnModelChanged starts
    /// or stops production animations, which here call SetAnimationsEnabled and need these
    /// references.
    /// </summary>
    protected override void OnModelChanged (GameObject model)
    {
        _freshFruit1 = model.transform.Find("Model/Barrel/FruitJuice");
        if (currentLevel < 3)
        {
            _juice1 = model.transform.Find("Model/Side/Juice");
            _juice1Renderer = model.transform.Find("Model/Side/Juice").
                                              GetComponent<MeshRenderer>();
            _juiceParticles1 = model.transform.Find("Model/Emiter").
                                              GetComponent<ParticleSystem>();

        }
        else  
        {
            _juice1 = model.transform.Find("Model/Side2/Juice");
            _juice1Renderer = model.transform.Find("Model/Side2/Juice").
                                              GetComponent<MeshRenderer>();
            _juiceParticles1 = model.transform.Find("Model/Emiter").
                                              GetComponent<ParticleSystem>();

            _juice2 = model.transform.Find("Model/Bucket2/Juice");
            _juice2Renderer = model.transform.Find("Model/Bucket2/Juice").
                                              GetComponent<MeshRenderer>();
            _juiceParticles2 = model.transform.Find("Model/Emiter2").
                                              GetComponent<ParticleSystem>();
        }

        base.OnModelChanged(model);
    }
    

    public override IEnumerable<Recipe> GetRecipes () {
        var list = new List<Recipe> ();
        list.Add (RecipesManager.GetRecipe (typeof (CarrotJuice)));
        list.Add (RecipesManager.GetRecipe (typeof (PumpkinJam)));
        list.Add (RecipesManager.GetRecipe (typeof (AppleJuice)));
        list.Add (RecipesManager.GetRecipe (typeof (CherryJam)));
        list.Add (RecipesManager.GetRecipe (typeof (TomatoJuice)));
        list.Add (RecipesManager.GetRecipe (typeof (StrawberryJam)));
		return list;
	}

    public override List<BuildingCollectible> GetCollectibleCards()
    {
        var result = new List<BuildingCollectible>();
        result.Add(new JuiceJamPressLevel1Card());
        result.Add(new JuiceJamPressLevel2Card());
        result.Add(new JuiceJamPressLevel3Card());
        return result;
    }

    public override void StartProductionAnimations ()
    {
        base.StartProductionAnimations();
        SetAnimationsEnabled(true);
    }
    
    public override void StopProductionAnimations()
    {
        base.StopProductionAnimations();
        SetAnimationsEnabled(false);
    }

    private void SetAnimationsEnabled(bool enabled)
    {
        // Nothing happens until OnModelChanged has found the juice and fruit objects.
        if ((_juice1 == null) || (_freshFruit1 == null))
            return;

        if (currentLevel < 3)
        {
            _juice1.gameObject.SetActive(enabled);

            if (enabled)
            {
                // The cast requires the current recipe's product to be a JuiceJamProduct; its
                // juice color then tints both the mesh and the particles.
                var colorForProduct = GetColorForProduct((JuiceJamProduct)_productionController.currentRecipe.product.product);
                // sharedMaterial is the material asset shared by renderers, so the tint reaches
                // every renderer that uses that material.
                _juice1Renderer.sharedMaterial.color = colorForProduct;

                // main is a struct whose setters write through to the particle system, so setting
                // startColor on the local copy is enough.
                var juiceParticlesMain = _juiceParticles1.main;
                juiceParticlesMain.startColor = colorForProduct;
            }
        }
        else 
        {
            // From level 3 the second juice set is required as well; without it nothing is
            // toggled, fresh fruit included.
            if (_juice2 == null)
                return;
            _juice1.gameObject.SetActive(enabled);
            _juice2.gameObject.SetActive(enabled);

            if (enabled)
            {
                var colorForProduct = GetColorForProduct((JuiceJamProduct)_productionController.currentRecipe.product.product);

                _juice1Renderer.sharedMaterial.color = colorForProduct;
                _juice2Renderer.sharedMaterial.color = colorForProduct;
                
                var juiceParticlesMain = _juiceParticles1.main;
                juiceParticlesMain.startColor = colorForProduct;
                
                juiceParticlesMain = _juiceParticles2.main;
                juiceParticlesMain.startColor = colorForProduct;
            }
        }
            
        _freshFruit1.gameObject.SetActive(enabled);
    }

    private Color GetColorForProduct(JuiceJamProduct product)
    {
        return product.GetJuiceColor();
    }
}
