/*
 * On activation sets the shader on the renderer's own material instance, so other renderers keep
 * theirs.
 */
using System;
using UnityEngine;

public class ActivatorShaderSwap : Activator
{
	[SerializeField] private Shader m_new_shader;
	[SerializeField] private Renderer m_target_renderer;

    protected override void validity_checks()
    {
    }

	protected override void activate()
	{
		m_target_renderer.material.shader = m_new_shader;
	}
}
