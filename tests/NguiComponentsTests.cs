using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

public class NguiComponentsTests
{
	[Fact]
	public void GridClippingKeepsTheRowsNearTheClipActiveAsThePanelMovesAndSpringsBack()
	{
		Engine.Reset();
		var panelGo = new GameObject("panel");
		var panel = panelGo.AddComponent<UIPanel>();
		panel.clipRange = new Vector4(0f, 0f, 640f, 300f);
		var drag = panelGo.AddComponent<UIDraggablePanel>();
		var gridGo = new GameObject("grid");
		gridGo.transform.parent = panelGo.transform;
		// Children are made from 19 down to 0, so row 19 lands at -1900 only because sorted orders
		// them by name.
		for (int i = 19; i >= 0; i--) new GameObject(i.ToString("00")).transform.parent = gridGo.transform;
		var grid = gridGo.AddComponent<NGUIGridClipping>();
		grid.arrangement = UIGrid.Arrangement.Vertical;
		grid.sorted = true;
		grid.cellHeight = 100f;
		grid._dispNum = 7;
		// The grid takes the UIPanel on its parent as its target.
		Assert.Same(panel, grid._targetPanel);

		grid.Initialize(true);
		Engine.Run(3);
		// Row 19 sits at 19 × cellHeight 100 below the top.
		Assert.Equal(new Vector3(0f, -1900f, 0f), gridGo.transform.Find("19").localPosition);
		// The rows near the clip are active, plus the last row 19.
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6, 7, 19 }, Active(gridGo));

		// Dragged 10 rows up: the window catches up one row a frame; the first and last rows stay.
		drag.MoveRelative(new Vector3(0f, 500f, 0f));
		Engine.Step();
		drag.MoveRelative(new Vector3(0f, 500f, 0f));
		Engine.Run(10);
		Assert.Equal(new[] { 0, 6, 7, 8, 9, 10, 11, 12, 13, 19 }, Active(gridGo));

		// Springing back to the origin restores the clip range and the window of rows from the
		// start.
		SpringPanel.Begin(panelGo, Vector3.zero, 10f);
		Engine.Run(60);
		Assert.Equal(Vector3.zero, panelGo.transform.localPosition);
		Assert.Equal(new Vector4(0f, 0f, 640f, 300f), panel.clipRange);
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6, 7, 19 }, Active(gridGo));
	}

	static int[] Active(GameObject grid)
	{
		var list = new System.Collections.Generic.List<int>();
		// int.Parse depends on the children being named "00" to "19".
		foreach (Transform t in grid.transform) if (t.gameObject.activeSelf) list.Add(int.Parse(t.name));
		return list.OrderBy(i => i).ToArray();
	}

	[Fact]
	public void InputValidatorFiltersTheSubmittedText()
	{
		Engine.Reset();
		var go = new GameObject("input");
		var input = go.AddComponent<UIInput>();
		var validator = go.AddComponent<NGUIInputValidatorCustom>();
		validator.logic = NGUIInputValidatorCustom.Validation.Numbers;
		Engine.Step();

		// The full-width digit, the letter and the dash are dropped, leaving "234"; the "\n"
		// submits the text.
		UICamera.Notify(go, "OnInput", "１2a3-4\n");
		Assert.Equal("234", input.text);
		Assert.Equal("234", input.label.text);

		validator.logic = NGUIInputValidatorCustom.Validation.Chronicle;
		input.text = "";
		// Chronicle keeps the Latin letters and the kana but drops the kanji.
		UICamera.Notify(go, "OnInput", "Aか漢B\n");
		Assert.Equal("AかB", input.text);
	}

	[Fact]
	public void SpriteFaderFadesOutAfterItsDelayAndHidesTheSprite()
	{
		Engine.Reset();
		var sprite = new GameObject("sprite").AddComponent<UISprite>();
		var fader = sprite.gameObject.AddComponent<NGUISpriteFader>();
		fader.FadeOut(0.5f, 0.2f);
		// The alpha stays at 1 for 6 frames, is partly faded after 14, and is done after 24 with
		// the sprite disabled.
		Engine.Run(6);
		Assert.Equal(1f, sprite.alpha);
		Engine.Run(8);
		Assert.True(fader.IsFading());
		Assert.InRange(sprite.alpha, 0.05f, 0.95f);
		Engine.Run(10);
		Assert.False(fader.IsFading());
		Assert.Equal(0f, sprite.alpha);
		Assert.False(sprite.enabled);

		// No duration: done at the next frame.
		fader.FadeIn(0f, 0f);
		Engine.Step();
		Assert.False(fader.IsFading());
		Assert.Equal(1f, sprite.alpha);
	}

	[Fact]
	public void RootCustomFitsTheHeightToTheClampedWidth()
	{
		Engine.Reset();
		var root = new GameObject("root").AddComponent<UIRoot>();
		root.scalingStyle = UIRoot.Scaling.PixelPerfect;
		var custom = root.gameObject.AddComponent<NGUIRootCustom>();
		Engine.Step();
		// The stand-in's 640x960 screen: the width is raised to minimumWidth 960, so 960 * 960 / 640.
		Assert.Equal(1440, root.manualHeight);
		Assert.Equal(960, custom.manualWidth);
		Assert.Equal(UIRoot.Scaling.FixedSize, root.scalingStyle);
	}

	[Fact]
	public void StrFormatReplacesParamsAndKeysAndNarrowsLongLabels()
	{
		Assert.Equal("3 of 5", StrFormat.Replace("$PARAM0 of $PARAM1", "3", "5"));
		// A pattern with a parameter but no values gives this message instead of failing.
		Assert.Equal("Err : No Params", StrFormat.Replace("$PARAM0"));
		Assert.Equal("Lv 12 / 99", StrFormat.Replace("Lv $LV / $MAX", new Hashtable { { "$LV", "12" }, { "$MAX", "99" } }));

		Engine.Reset();
		var label = new GameObject("label").AddComponent<UILabel>();
		label.text = new string('x', 25);
		// 25 characters at width 10 are 250 wide, so the x scale becomes 100 × 100 / 250 = 40;
		// "short" fits and keeps 100.
		StrFormat.FitScaling(ref label, 100, 10);
		Assert.Equal(40f, label.transform.localScale.x);
		label.text = "short";
		StrFormat.FitScaling(ref label, 100, 10);
		Assert.Equal(100f, label.transform.localScale.x);
	}
}
