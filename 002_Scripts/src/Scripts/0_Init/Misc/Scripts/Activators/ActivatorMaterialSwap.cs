/*
 * On activation sets the renderer's sharedMaterial, which affects every renderer using that same
 * material.
 */
using System;
using UnityEngine;

public class ActivatorMaterialSwap : Activator
{
	[SerializeField] private Material m_new_material;
	[SerializeField] private Renderer m_target_renderer;

    protected override void validity_checks()
    {
    }

	protected override void activate()
	{
		m_target_renderer.sharedMaterial = m_new_material;
	}
}
