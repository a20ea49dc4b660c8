/*
 * Drives WrapMono, the scene component that stands for a script from the hot-update assembly. On
 * activation it adds that script, copies its saved values into the script's fields and calls its
 * PostAwake; UpdateScriptToWrapMono copies the values back the other way. Each test builds its
 * objects inactive so values can be set before anything runs, then activates them. A last test
 * covers CustomSortingLayer on a renderer and its child.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// WrapMono keeps the UpdateScript type it first finds, so the hot-update code is loaded once, here.
public class SceneScriptTests : IClassFixture<SceneScriptTests.HotUpdateCode>
{
    /// <summary>
    /// Runs once for the whole class: it copies the bundled assembly bytes into the local root as
    /// UpdateScripts.dll and loads them. The TestGame is disposed straight after and its folders
    /// are deleted, so the tests rely on the loaded code and LoadDll.Assembly outliving it.
    /// </summary>
    public sealed class HotUpdateCode
    {
        public HotUpdateCode()
        {
            using (new TestGame())
            {
                File.Copy(Path.Combine(Engine.resourcesPath, "UpdateScripts.bytes"), Path.Combine(GamePath.LOCAL_ROOT_PATH, "UpdateScripts.dll"));
                Assert.True(LoadDll.Init());
            }
        }
    }

    /// <summary>
    /// The object is made inactive before WrapMono is added. WrapMono then does nothing until the
    /// caller has filled its lists and calls SetActive(true), which is when the script is attached
    /// and bound.
    /// </summary>
    static WrapMono Wrap(GameObject go, string type)
    {
        go.SetActive(false);
        WrapMono wm = go.AddComponent<WrapMono>();
        wm.UpdateSptType = type;
        return wm;
    }

    [Fact]
    public void Activated_WrapMono_attaches_binds_wakes_and_removes_itself()
    {
        using (TestGame game = new TestGame())
        {
            GameObject go = new GameObject("Hero");
            WrapMono wm = Wrap(go, "ExampleScript");
            // Each name list runs parallel to its value list by index. EnumTypes gives the enum
            // type name for each entry of EnumMems, and StringList0 holds the values for the first
            // name in StringListNames. part receives the Transform as a Component, and asset
            // receives the GameObject as an Object.
            wm.ObjectMemNames = new List<string> { "target", "part", "asset" };
            wm.ObjectMems = new List<Object> { go, go.transform, go };
            wm.StringMemNames = new List<string> { "title" };
            wm.StringMems = new List<string> { "hello" };
            // count is private but marked [SerializeField], and it is expected to be bound like
            // the public fields.
            wm.IntMemNames = new List<string> { "count" };
            wm.IntMems = new List<int> { 3 };
            wm.EnumMemNames = new List<string> { "kind" };
            wm.EnumMems = new List<string> { "Hero" };
            wm.EnumTypes = new List<string> { "ExampleKind" };
            wm.Vec3MemNames = new List<string> { "offset" };
            wm.Vec3Mems = new List<Vector3> { new Vector3(1, 2, 3) };
            wm.StringListNames = new List<string> { "tags" };
            wm.StringList0 = new[] { "a", "b" };
            go.SetActive(true);

            // ExampleScript.PostAwake writes this line, so it shows the fields were bound before
            // that call.
            Assert.Contains("ExampleScript: target=Hero title=hello count=3 kind=Hero offset=(1, 2, 3) tags=a,b", game.log);
            Assert.Same(go, wm.UpdateSptInstance.gameObject);
            Assert.Same(go.transform, wm.UpdateSptInstance.GetType().GetField("part").GetValue(wm.UpdateSptInstance));
            Assert.Same(go, wm.UpdateSptInstance.GetType().GetField("asset").GetValue(wm.UpdateSptInstance));
            // WrapMono is expected to remove itself after its work rather than at once, so the
            // test waits up to one second for it to go.
            Assert.True(Engine.RunUntil(() => go.GetComponent<WrapMono>() == null, 1));
            Assert.DoesNotContain("Error", game.log);
        }
    }

    [Fact]
    public void WrapMono_reports_empty_unknown_and_foreign_types()
    {
        using (TestGame game = new TestGame())
        {
            // Three failing types are tried: an empty name, a name absent from the assembly, and a
            // type that exists but does not derive from UpdateScript. The last also logs that
            // PostAwake could not be called, since no instance was made.
            Wrap(new GameObject("Empty"), string.Empty).gameObject.SetActive(true);
            Assert.Contains("类名为空!", game.log);
            Wrap(new GameObject("Unknown"), "NoSuchScript").gameObject.SetActive(true);
            Assert.Contains("无法找到NoSuchScript", game.log);
            Wrap(new GameObject("Root"), "GameRoot").gameObject.SetActive(true);
            Assert.Contains("GameRoot不是从UpdateScript继承", game.log);
            Assert.Contains("Root 没有可更新代码的实例或方法，无法调用 GameRoot.PostAwake!", game.log);
        }
    }

    [Fact]
    public void Capture_stores_the_bindable_fields_and_lists_their_names()
    {
        using (new TestGame())
        {
            GameObject go = new GameObject("Hero");
            WrapMono wm = Wrap(go, "ExampleScript");
            // The script is added by hand to the inactive object, so WrapMono never ran its own
            // binding. title is set by reflection to show that the capture copies current values.
            wm.UpdateSptInstance = (MonoBehaviour)go.AddComponent(LoadDll.Assembly.GetType("ExampleScript"));
            wm.UpdateSptInstance.GetType().GetField("title").SetValue(wm.UpdateSptInstance, "hello");

            // An empty string means success. hidden carries [HideInInspector] and is left out,
            // while the private count is kept because of [SerializeField]. kind was never set, so
            // it is captured by its default name None.
            Assert.Equal(string.Empty, WrapMono.UpdateScriptToWrapMono(wm));
            Assert.Equal(new[] { "target", "part", "asset" }, wm.ObjectMemNames);
            Assert.Equal(new[] { "hello" }, wm.StringMems);
            Assert.Equal(new[] { "count" }, wm.IntMemNames);
            Assert.Equal(new[] { "None" }, wm.EnumMems);
            Assert.Equal(new[] { "ExampleKind" }, wm.EnumTypes);
            Assert.Equal(new[] { "offset" }, wm.Vec3MemNames);
            Assert.Equal(new[] { "tags" }, wm.StringListNames);
            // getValidNames lists the bindable fields in the order ExampleScript declares them.
            Assert.Equal(new[] { "target", "part", "asset", "title", "count", "kind", "offset", "tags" }, WrapMono.getValidNames(wm.UpdateSptInstance));
        }
    }

    [Fact]
    public void CustomSortingLayer_sets_the_renderer_and_the_childrens_unless_told_not_to()
    {
        using (new TestGame())
        {
            // Both settings run on fresh objects. When changeChildren is false, the child's
            // renderer keeps its default sortingLayerID of 0.
            foreach (bool changeChildren in new[] { true, false })
            {
                GameObject go = new GameObject("Sprite");
                go.SetActive(false);
                Renderer own = go.AddComponent<Renderer>();
                GameObject child = new GameObject("Child");
                child.transform.parent = go.transform;
                Renderer below = child.AddComponent<Renderer>();
                CustomSortingLayer layer = go.AddComponent<CustomSortingLayer>();
                layer.sortingLayer = 5;
                layer.changeChildren = changeChildren;
                // Activation is what applies the layer, so the renderers are checked only after
                // it.
                go.SetActive(true);

                Assert.Equal(5, own.sortingLayerID);
                Assert.Equal(changeChildren ? 5 : 0, below.sortingLayerID);
            }
        }
    }
}
