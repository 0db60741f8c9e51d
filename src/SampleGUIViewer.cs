/*
 * Previews the assigned textures one at a time on this object's UITexture. Next advances the index
 * and resizes the object to the texture's pixel size, Rotate toggles between 0 and 90 degrees
 * about Z, and Back returns to Map.
 */
using UnityEngine;

/// <summary>
/// GUI描画確認クラス
/// </summary>
public class SampleGUIViewer : MonoBehaviour
{
    public Texture2D[] _sampleTex;

    private Transform _myTrans;
    private UITexture _uiTex;

    private int _rotAngle;

    /// <summary>
    /// Static, so the index carries over to the next instance's Start.
    /// </summary>
    private static int _texIndex = 0;

	void Start()
	{
		_myTrans = gameObject.transform;
		_uiTex = gameObject.GetComponent<UITexture>();
		_uiTex.material.mainTexture = _sampleTex[_texIndex];
		_rotAngle = 0;
	}
	
	void Update ()
	{
	}
    
    private void Next()
    {
        _texIndex++;
        // Wraps past the last texture; for example, index 2 of 3 becomes 0.
        _texIndex %= _sampleTex.Length;

        Texture2D tex = _sampleTex[_texIndex];
        _uiTex.material.mainTexture = tex;
        int width = tex.width;
        int height = tex.height;

        Vector3 myScale = _myTrans.localScale;
        myScale.x = width;
        myScale.y = height;
        _myTrans.localScale = myScale;
	}
    
    private void Rotate()
    {
		if (_rotAngle == 0)
		{
			// 90°回転
			_myTrans.localRotation = Quaternion.AngleAxis(90f, Vector3.forward);
			_rotAngle = 90;
		}
		else
		{
			// 正面
			_myTrans.localRotation = Quaternion.AngleAxis(0f, Vector3.forward);
			_rotAngle = 0;
		}
	}
	
	private void Back()
	{
		// 戻る
		SequenceManager.ChangeSequence("Map");
	}
}
