using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Finds a child of root by the names on its path, one per level (none: root itself), and takes a
/// component from it.
/// </summary>
public static class GetChild
{
	static Transform Find(GameObject root, string[] path)
	{
		return path.Length == 0 ? root.transform : root.transform.Find(string.Join("/", path));
	}

	public static GameObject Object(GameObject root, params string[] path) { return Find(root, path).gameObject; }
	public static Text Text(GameObject root, params string[] path) { return Find(root, path).GetComponent<Text>(); }
	public static Image Image(GameObject root, params string[] path) { return Find(root, path).GetComponent<Image>(); }
	public static RawImage RawImage(GameObject root, params string[] path) { return Find(root, path).GetComponent<RawImage>(); }
	public static Button Button(GameObject root, params string[] path) { return Find(root, path).GetComponent<Button>(); }
	public static RectTransform RectTransform(GameObject root, params string[] path) { return Find(root, path).GetComponent<RectTransform>(); }
}
