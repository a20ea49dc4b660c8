// Stand-in for the hot-update library (UpdateScripts.dll), loaded at run time by LoadDll: the base class
// WrapMono looks for, the entry point GameRoot.Init, and one example script with bindable fields.
using UnityEngine;

public class UpdateScript : MonoBehaviour
{
}

public static class GameRoot
{
    public static void Init()
    {
        Debug.Log("GameRoot.Init: entered the hot-update code");
    }
}

public enum ExampleKind
{
    None,
    Hero
}

public class ExampleScript : UpdateScript
{
    public GameObject target;
    public Component part;
    public Object asset;
    public string title;
    [SerializeField]
    private int count;
    public ExampleKind kind;
    public Vector3 offset;
    public string[] tags;
    [HideInInspector]
    public int hidden;

    void PostAwake()
    {
        Debug.Log(string.Format("ExampleScript: target={0} title={1} count={2} kind={3} offset=({4}, {5}, {6}) tags={7}",
            target == null ? "null" : target.name, title, count, kind, offset.x, offset.y, offset.z, tags == null ? "null" : string.Join(",", tags)));
    }
}
