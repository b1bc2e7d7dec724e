/*
 * A Graphic that adds no vertices, so it draws nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Clickable : Graphic
{
	protected override void OnFillVBO(List<UIVertex> vbo) {
	}
}
