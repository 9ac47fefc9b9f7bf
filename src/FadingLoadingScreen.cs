/*
 * Fades a loading screen's child mesh in and out by setting its material's alpha from the base
 * class's transition progress. The transition hooks only update m_alpha, and Update copies that
 * value onto the material every frame.
 */
using UnityEngine;

public class FadingLoadingScreen : LoadingScreen
{		
	private Material mo_material;
	private float m_alpha = 1.0f;
	
	protected override void Awake()
	{
		base.Awake();	
		// Reading .material gives this renderer its own material instance, so OnDestroy destroys
		// it here rather than leaving it behind.
		mo_material = GetComponentInChildren<MeshRenderer>().material;
	}
	
	protected override void Start()
	{								
		base.Start();		
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		Destroy(mo_material);
	}
	
	protected override void Update()
	{			
		base.Update();
		
		if ( mo_material != null )
		{
			Color c = mo_material.color;
			c.a = m_alpha;
			mo_material.color = c;
		}
	}

	protected override void StartTransitionIn()
	{
		base.StartTransitionIn();
		m_alpha = 0.0f;
	}
		
	protected override bool UpdateTransitionIn()
	{				
		bool result = base.UpdateTransitionIn();
		// The alpha follows the fade-in progress directly.
		m_alpha = GetTransitionInPercent() * 1.0f;
		return result;
	}

	protected override void UpdateLoadingAnimation()
	{
		base.UpdateLoadingAnimation();
	}

	protected override void StartTransitionOut()
	{
		base.StartTransitionOut();
		m_alpha = 1.0f;
	}
		
	protected override bool UpdateTransitionOut()
	{
		bool result = base.UpdateTransitionOut();
		// The fade-out runs the alpha the other way: a transition-out value of 0.25 gives alpha
		// 0.75.
		m_alpha = 1.0f - GetTransitionOutPercent() * 1.0f;
		return result;
	}	
}
