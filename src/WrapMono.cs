/*
 * Keeps, on a GameObject, stored values for the fields of a script type that lives in the
 * separately loaded assembly LoadDll.Assembly, and at runtime swaps itself for that script. Each
 * supported value kind is held as a list of field names beside a list of values, or beside fixed
 * numbered array slots. UpdateScriptToWrapMono fills these from a live script instance, and
 * bindMembers writes them back by reflection. On Awake the component resolves UpdateSptType, adds
 * that type to the same GameObject, binds the stored values, invokes the script's PostAwake if it
 * has one, and then destroys itself. Reflection results are cached per type in a static dictionary
 * shared by every WrapMono.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// 调用热更新内部可反射的函数和可被反射的变量
public class WrapMono : MonoBehaviour
{
    // 热更新DLL内部脚本类型名称
    public string UpdateSptType;

    /// <summary>
    /// Set to true at the end of Awake. Destroy only takes effect after the current frame's update
    /// loop, so a copy made with Instantiate in that window carries true, and the copy's WrapMono
    /// removes itself in Awake instead of adding the update script a second time.
    /// </summary>
    [HideInInspector]
    public bool DestroyThis;
    // 参考用Object类型的名称与实例
    public List<string> ObjectMemNames;
    /// <summary>
    /// Index-paired with ObjectMemNames: ObjectMems[i] is the value for the field named
    /// ObjectMemNames[i]. bindMembers reads this list at every name index, so a value list shorter
    /// than its name list throws, and the catch there ends all binding still to come. The same
    /// pairing holds for every Names/Mems pair below.
    /// </summary>
    public List<UnityEngine.Object> ObjectMems;
    // 参考用string类型的名称与实例
    public List<string> StringMemNames;
    /// <summary>
    /// A null entry leaves the field at whatever its initialiser gives, because bindMembers skips
    /// null strings just as it skips null Object entries.
    /// </summary>
    public List<string> StringMems;
    // 参考用int类型的名称与实例
    public List<string> IntMemNames;
    /// <summary>
    /// Value-type lists have no null to skip, so every entry is written, zero included.
    /// </summary>
    public List<int> IntMems;
    // 参考用float类型的名称与实例
    public List<string> FloatMemNames;
    public List<float> FloatMems;
    // 参考用bool类型的名称与实例
    public List<string> BoolMemNames;
    public List<bool> BoolMems;
    // 参考用byte类型的名称与实例
    public List<string> ByteMemNames;
    public List<byte> ByteMems;

    // 参考用枚举的名称与实例，存储字符串的值与类型
    public List<string> EnumMemNames;
    /// <summary>
    /// Holds the text that ToString produced for the enum value when it was saved. For a named
    /// value that is the member name, and Enum.Parse also accepts the numeric text ToString gives
    /// for a value with no name.
    /// </summary>
    public List<string> EnumMems;
    /// <summary>
    /// The Type.ToString form of each enum field's type, index-paired with EnumMemNames.
    /// bindMembers looks it up in LoadDll.Assembly first and falls back to the field's own type.
    /// </summary>
    public List<string> EnumTypes;
    // 参考用任意结构体的名称与实例
    public List<string> Vec2MemNames;
    public List<Vector2> Vec2Mems;
    public List<string> Vec3MemNames;
    public List<Vector3> Vec3Mems;
    public List<string> Vec4MemNames;
    public List<Vector4> Vec4Mems;
    public List<string> QuatMemNames;
    public List<Quaternion> QuatMems;
    public List<string> Mat4x4MemNames;
    public List<Matrix4x4> Mat4x4Mems;
    public List<string> RectMemNames;
    public List<Rect> RectMems;
    // 参考用任意Array的名称与实例，各类型数量有上限
    public List<string> ObjectListNames;
    /// <summary>
    /// Arrays have no value list: the i-th name in ObjectListNames belongs to ObjectList{i}. That
    /// allows four Object arrays, three Transform arrays, and two each of string, int, float and
    /// bool arrays. Names past the last slot are still recorded and are reported both when saving
    /// and when binding.
    /// </summary>
    public UnityEngine.Object[] ObjectList0;
    public UnityEngine.Object[] ObjectList1;
    public UnityEngine.Object[] ObjectList2;
    public UnityEngine.Object[] ObjectList3;
    public List<string> TransformListNames;
    public Transform[] TransformList0;
    public Transform[] TransformList1;
    public Transform[] TransformList2;
    public List<string> StringListNames;
    public string[] StringList0;
    public string[] StringList1;
    public List<string> IntListNames;
    public int[] IntList0;
    public int[] IntList1;
    public List<string> FloatListNames;
    public float[] FloatList0;
    public float[] FloatList1;
    public List<string> BoolListNames;
    public bool[] BoolList0;
    public bool[] BoolList1;

    // 调用的更新脚本类型
    static Type sUpdateSpt = null;

    /// <summary>
    /// Performs the swap once: bind the stored values into a newly added update script, let it run
    /// PostAwake, then remove this wrapper. A failed bind is only logged, so PostAwake is still
    /// attempted on whatever instance was added.
    /// </summary>
    void Awake()
    {
        if(DestroyThis)
        {
            // Return straight after Destroy because the component is not removed until later in
            // the frame; without the return, the rest of Awake would add the script again.
            Destroy(this);
            return;
        }

        // An empty string means success. Any text, including the accumulated list of array fields
        // that could not be bound, is logged as one error.
        string result = WrapMonoToUpdateScript(this);
        if(!String.IsNullOrEmpty(result))
            Debug.LogError(result);

        // Runs only after binding. This Awake runs only on an active GameObject, and there Unity
        // runs the added script's own Awake inside AddComponent, before any stored value is set;
        // PostAwake is the hook that sees the bound fields. If no script could be added,
        // callMethod logs a second error.
        callMethod(AwakeFunc);

        // The flag is set before Destroy so that, for the rest of the frame in which this
        // component still exists, its serialized state reads as already swapped.
        DestroyThis = true;
        Destroy(this);
    }

    // 更新的脚本实例
    public MonoBehaviour UpdateSptInstance { get; set; }
    // 更新脚本的反射信息
    public RefInfo UpdateSptInfo { get; set; }
    // 注意:更新脚本中，如果要使用update()进行更新的话，应该自行添加Mono组件进行调用

    // Awake的名字，防止调用时混乱，强制理清逻辑，不需要再转换一次
    public static string AwakeFunc = "PostAwake";

    // 知道反射的方法类型
    static string[] RefMethods = new string[]
    {
        AwakeFunc,
        "Awake"
    };

    // 方法的参考
    public class RefInfo
    {
        /// <summary>
        /// Keyed by method name. getRefInfo only stores names listed in RefMethods, so a lookup of
        /// any other name finds nothing and callMethod returns silently.
        /// </summary>
        public Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        /// <summary>
        /// Keyed by field name over the instance fields that GetFields returns, public and
        /// non-public. When two fields share a name, the later one overwrites the earlier.
        /// </summary>
        public Dictionary<string, FieldInfo> fields = new Dictionary<string, FieldInfo>();
    }

    // 反射update脚本类型后做缓存，避免重复反射
    static Dictionary<Type, RefInfo> sRefInfos = new Dictionary<Type, RefInfo>();

    // 调用Update脚本中的方法
    void callMethod(string method, params object[] args)
    {
        // UpdateSptInstance stays null when WrapMonoToUpdateScript returned early because of a
        // missing assembly, an empty or unknown type name, a failed base-type check, or an
        // exception.
        if(this.UpdateSptInstance == null || this.UpdateSptInfo == null || this.UpdateSptInfo.methods == null)
        {
            Debug.LogError(string.Format("{0} 没有可更新代码的实例或方法，无法调用 {1}.{2}!", base.gameObject.name, this.UpdateSptType, method));
            return;
        }
        MethodInfo mi;
        // A missing method is not reported, so a script without PostAwake needs no empty stub.
        if(!this.UpdateSptInfo.methods.TryGetValue(method, out mi))
        {
            return;
        }

        try
        {
            // With no args the params array is empty, which matches a parameterless method. A
            // method that takes parameters makes Invoke throw instead.
            mi.Invoke(this.UpdateSptInstance, args);
        }
        catch(Exception e)
        {
            // Exceptions raised inside the called method arrive wrapped in
            // TargetInvocationException. Catching them here lets Awake still reach DestroyThis and
            // Destroy.
            Debug.LogException(e);
        }
    }

    // 反射目标库存在的可调用的函数和字段信息
    public static RefInfo getRefInfo(Type type)
    {
        RefInfo info;
        // The first call for a type builds the entry, and every later call from any WrapMono
        // returns that same object.
        if(sRefInfos.TryGetValue(type, out info))
        {
            return info;
        }
        info = new RefInfo();
        // The entry is cached before reflection runs. If GetMethod throws, for example
        // AmbiguousMatchException when a listed name is overloaded, the partly filled RefInfo
        // stays cached and is never rebuilt.
        sRefInfos.Add(type, info);

        try
        {
            // RefMethods copied AwakeFunc's value when the class was initialised. Assigning a new
            // name to AwakeFunc later makes callMethod look for a name that was never collected.
            foreach(string refMethod in RefMethods)
            {
                // Without DeclaredOnly this also finds public and protected methods inherited from
                // base classes, so an Awake declared on a base type triggers the rename message as
                // well.
                MethodInfo mi = type.GetMethod(refMethod, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if(mi != null)
                {
                    // mi.Name equals refMethod, because GetMethod matched that exact,
                    // case-sensitive name.
                    info.methods[mi.Name] = mi;
                }
            }
            // Private fields declared in base classes are not returned by this search, so they are
            // never bound. Public and protected inherited fields are returned.
            FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            foreach(FieldInfo fi in fields)
            {
                info.fields[fi.Name] = fi;
            }
        }
        catch(Exception e)
        {
            // Only the exception is logged; the caller still receives the cached and possibly
            // incomplete info.
            Debug.LogError(e.ToString());
        }
        return info;
    }

    // 将WrapMono中存储的数据展开为Update脚本的存储内容
    public static string WrapMonoToUpdateScript(WrapMono wm)
    {
        // Nothing can be resolved before the hot-update assembly is loaded. A WrapMono that awakes
        // earlier fails here, and its later callMethod logs a further error.
        if(LoadDll.Assembly == null)
        {
            Debug.LogError("没有外部库程序集!");
            return "没有外部库程序集!";
        }
        // 直接通过类名去反射
        if(String.IsNullOrEmpty(wm.UpdateSptType))
            return "类名为空!";
        try
        {
            // Assembly.GetType needs the namespace-qualified name, with '+' before a nested type's
            // name. A bare class name of a type that is inside a namespace returns null.
            Type type = LoadDll.Assembly.GetType(wm.UpdateSptType);
            if(type == null)
                return LoadDll.Assembly.FullName + "无法找到" + wm.UpdateSptType;

            // The UpdateScript base type is looked up once and reused for every later call. While
            // the assembly has no type of that name it stays null and is retried, and IsSubclassOf
            // then throws on the null argument, which the catch turns into the returned message.
            if(sUpdateSpt == null)
                sUpdateSpt = LoadDll.Assembly.GetType("UpdateScript");
            // Accepted types are subclasses of UpdateScript, or types whose direct base class
            // derives from MonoBehaviour and comes from an assembly other than the loaded one. A
            // type that derives directly from MonoBehaviour passes neither test, since
            // MonoBehaviour is not a subclass of itself.
            if(!type.IsSubclassOf(sUpdateSpt))
            {
                // 如果类继承了某个dll中的monobehavior类型，那么也可以
                if(type.BaseType != null && type.BaseType.IsSubclassOf(typeof(MonoBehaviour)) && type.BaseType.Assembly != LoadDll.Assembly)
                {
                }
                else
                    return string.Format("{0}不是从UpdateScript继承，或者从非UpdateScripts.dll的类继承!", type.ToString());
            }

            // 挂载脚本
            wm.UpdateSptInstance = wm.gameObject.AddComponent(type) as MonoBehaviour;
            // AddComponent has already run the new script's Awake at this point. If the result is
            // null, the code falls through to the empty-string return with nothing bound.
            if(wm.UpdateSptInstance != null)
            {
                // Reflects the runtime type of the added component, so the field and method tables
                // are those of the resolved type.
                wm.UpdateSptInfo = getRefInfo(wm.UpdateSptInstance.GetType());
                if(wm.UpdateSptInfo != null)
                {
                    // Awake已经调用过，此处如果调用会产生报错
                    if(wm.UpdateSptInfo.methods != null && wm.UpdateSptInfo.methods.ContainsKey("Awake"))
                    {
                        // The script's Awake has already run without its stored values, so binding
                        // is skipped and this message is returned instead. The added component
                        // stays on the GameObject with default field values.
                        return string.Format("请将{0}的Awake方法名称改为{1}，详见WrapMono的{0}说明", wm.UpdateSptType, AwakeFunc);
                    }
                    else
                        return bindMembers(wm);
                }
            }
            return string.Empty;
        }
        catch(Exception e)
        {
            Debug.LogException(e);
            // The exception text becomes the result, which Awake logs again as an error.
            return e.ToString();
        }
    }

    /// <summary>
    /// Copies each stored value into the field of the same name on UpdateSptInstance, one category
    /// after another: single values first, then arrays. Unknown names among single values produce
    /// only warnings. Unknown names and overflowing slots among arrays are appended to the returned
    /// text. Any exception stops all remaining categories; it is logged, and the text gathered so
    /// far is returned. Causes include a value list shorter than its name list, or a stored value
    /// whose type no longer matches the field.
    /// </summary>
    static string bindMembers(WrapMono wm)
    {
        // Collects array-binding problems only; problems with single values go to the console as
        // warnings right away.
        string error = string.Empty;
        try
        {
            // Unity Object 引用
            if(wm.ObjectMemNames != null)
            {
                // Reads ObjectMems at the same index as the name. The null test below uses
                // UnityEngine.Object's overloaded ==, so references to destroyed objects are
                // skipped just like empty ones.
                for(int i = 0; i < wm.ObjectMemNames.Count; i++)
                {
                    // 值为空，暂时不做警告
                    if(wm.ObjectMems[i] == null)
                        continue;

                    FieldInfo fi;
                    // A stored object of the field's type or of a type derived from it is accepted.
                    if(wm.UpdateSptInfo.fields.TryGetValue(wm.ObjectMemNames[i], out fi) && fi.FieldType.IsInstanceOfType(wm.ObjectMems[i]))
                    {
                        // A stored object of an unfitting type, such as a Camera for a Transform
                        // field, falls through to the warning instead of throwing.
                        fi.SetValue(wm.UpdateSptInstance, wm.ObjectMems[i]);
                    }
                    else
                        Debug.LogWarning(string.Format("{0}无法找到绑定变量{1}\n", wm.UpdateSptInstance.GetType().ToString(), wm.ObjectMemNames[i]));
                }
            }
            // string
            if(wm.StringMemNames != null)
            {
                // Unlike Object entries, strings get no type check before SetValue. If the field
                // is no longer a string, SetValue throws and ends the remaining binding.
                for(int i = 0; i < wm.StringMemNames.Count; i++)
                {
                    // 值为空，暂时不做警告
                    if(wm.StringMems[i] == null)
                        continue;

                    FieldInfo fi;
                    if(wm.UpdateSptInfo.fields.TryGetValue(wm.StringMemNames[i], out fi))
                    {
                        fi.SetValue(wm.UpdateSptInstance, wm.StringMems[i]);
                    }
                    else
                        Debug.LogWarning(string.Format("{0}无法找到绑定变量{1}\n", wm.UpdateSptInstance.GetType().ToString(), wm.StringMemNames[i]));
                }
            }
            // int
            if(wm.IntMemNames != null)
            {
                // The int, float, bool and byte loops write every entry. Their value lists are
                // indexed by name position, so they must be exactly as long as their name lists.
                for(int i = 0; i < wm.IntMemNames.Count; i++)
                {
                    FieldInfo fi;
                    if(wm.UpdateSptInfo.fields.TryGetValue(wm.IntMemNames[i], out fi))
                    {
                        fi.SetValue(wm.UpdateSptInstance, wm.IntMems[i]);
                    }
                    else
                        Debug.LogWarning(string.Format("{0}无法找到绑定变量{1}\n", wm.UpdateSptInstance.GetType().ToString(), wm.IntMemNames[i]));
                }
            }
            // float
            if(wm.FloatMemNames != null)
            {
                for(int i = 0; i < wm.FloatMemNames.Count; i++)
                {
                    FieldInfo fi;
                    if(wm.UpdateSptInfo.fields.TryGetValue(wm.FloatMemNames[i], out fi))
                    {
                        fi.SetValue(wm.UpdateSptInstance, wm.FloatMems[i]);
                    }
                    else
                        Debug.LogWarning(string.Format("{0}无法找到绑定变量{1}\n", wm.UpdateSptInstance.GetType().ToString(), wm.FloatMemNames[i]));
                }
            }
            // bool
            if(wm.BoolMemNames != null)
            {
                for(int i = 0; i < wm.BoolMemNames.Count; i++)
                {
                    FieldInfo fi;
                    if(wm.UpdateSptInfo.fields.TryGetValue(wm.BoolMemNames[i], out fi))
                    {
                        fi.SetValue(wm.UpdateSptInstance, wm.BoolMems[i]);
                    }
                    else
                        Debug.LogWarning(string.Format("{0}无法找到绑定变量{1}\n", wm.UpdateSptInstance.GetType().ToString(), wm.BoolMemNames[i]));
                }
            }
            // byte
            if(wm.ByteMemNames != null)
            {
                for(int i = 0; i < wm.ByteMemNames.Count; i++)
                {
                    FieldInfo fi;
                    if(wm.UpdateSptInfo.fields.TryGetValue(wm.ByteMemNames[i], out fi))
                    {
                        fi.SetValue(wm.UpdateSptInstance, wm.ByteMems[i]);
                    }
                    else
                        Debug.LogWarning(string.Format("{0}无法找到绑定变量{1}\n", wm.UpdateSptInstance.GetType().ToString(), wm.ByteMemNames[i]));
                }
            }
            // Enum values are rebuilt from text, so the same stored entry works whether the enum
            // is defined in the hot-update assembly or elsewhere.
            if(wm.EnumMemNames != null)
            {
                for(int i = 0; i < wm.EnumMemNames.Count; i++)
                {
                    FieldInfo fi;
                    if(wm.UpdateSptInfo.fields.TryGetValue(wm.EnumMemNames[i], out fi))
                    {
                        // EnumTypes holds the type's ToString form; an enum from outside the
                        // hot-update library is taken from the field. Enum.Parse throws on a stored
                        // name that no longer exists in the enum, which ends all remaining binding.
                        Type enumType = LoadDll.Assembly.GetType(wm.EnumTypes[i]) ?? (fi.FieldType.ToString() == wm.EnumTypes[i] ? fi.FieldType : null);
                        // A null type means neither the assembly nor the field's own type matches
                        // the saved type text, for instance when the field now has a different
                        // enum type. The field then keeps its default.
                        if(enumType != null)
                            fi.SetValue(wm.UpdateSptInstance, Enum.Parse(enumType, wm.EnumMems[i]));
                        else
                            Debug.LogWarning(string.Format("无法找到Enum{0}\n", wm.EnumTypes[i]));
                    }
                    else
                        Debug.LogWarning(string.Format("{0}无法找到绑定变量{1}\n", wm.UpdateSptInstance.GetType().ToString(), wm.EnumMemNames[i]));
                }
            }
            // The struct categories pass a boxed copy of the stored value, so the script's field
            // gets its own copy of the Vector2, Vector3, Vector4, Quaternion, Matrix4x4 or Rect.
            if(wm.Vec2MemNames != null)
            {
                for(int i = 0; i < wm.Vec2MemNames.Count; i++)
                {
                    FieldInfo fi;
                    if(wm.UpdateSptInfo.fields.TryGetValue(wm.Vec2MemNames[i], out fi))
                    {
                        fi.SetValue(wm.UpdateSptInstance, wm.Vec2Mems[i]);
                    }
                    else
                        Debug.LogWarning(string.Format("{0}无法找到绑定变量{1}\n", wm.UpdateSptInstance.GetType().ToString(), wm.Vec2MemNames[i]));
                }
            }
            if(wm.Vec3MemNames != null)
            {
                for(int i = 0; i < wm.Vec3MemNames.Count; i++)
                {
                    FieldInfo fi;
                    if(wm.UpdateSptInfo.fields.TryGetValue(wm.Vec3MemNames[i], out fi))
                    {
                        fi.SetValue(wm.UpdateSptInstance, wm.Vec3Mems[i]);
                    }
                    else
                        Debug.LogWarning(string.Format("{0}无法找到绑定变量{1}\n", wm.UpdateSptInstance.GetType().ToString(), wm.Vec3MemNames[i]));
                }
            }
            if(wm.Vec4MemNames != null)
            {
                for(int i = 0; i < wm.Vec4MemNames.Count; i++)
                {
                    FieldInfo fi;
                    if(wm.UpdateSptInfo.fields.TryGetValue(wm.Vec4MemNames[i], out fi))
                    {
                        fi.SetValue(wm.UpdateSptInstance, wm.Vec4Mems[i]);
                    }
                    else
                        Debug.LogWarning(string.Format("{0}无法找到绑定变量{1}\n", wm.UpdateSptInstance.GetType().ToString(), wm.Vec4MemNames[i]));
                }
            }
            if(wm.QuatMemNames != null)
            {
                for(int i = 0; i < wm.QuatMemNames.Count; i++)
                {
                    FieldInfo fi;
                    if(wm.UpdateSptInfo.fields.TryGetValue(wm.QuatMemNames[i], out fi))
                    {
                        fi.SetValue(wm.UpdateSptInstance, wm.QuatMems[i]);
                    }
                    else
                        Debug.LogWarning(string.Format("{0}无法找到绑定变量{1}\n", wm.UpdateSptInstance.GetType().ToString(), wm.QuatMemNames[i]));
                }
            }
            if(wm.Mat4x4MemNames != null)
            {
                for(int i = 0; i < wm.Mat4x4MemNames.Count; i++)
                {
                    FieldInfo fi;
                    if(wm.UpdateSptInfo.fields.TryGetValue(wm.Mat4x4MemNames[i], out fi))
                    {
                        fi.SetValue(wm.UpdateSptInstance, wm.Mat4x4Mems[i]);
                    }
                    else
                        Debug.LogWarning(string.Format("{0}无法找到绑定变量{1}\n", wm.UpdateSptInstance.GetType().ToString(), wm.Mat4x4MemNames[i]));
                }
            }
            if(wm.RectMemNames != null)
            {
                for(int i = 0; i < wm.RectMemNames.Count; i++)
                {
                    FieldInfo fi;
                    if(wm.UpdateSptInfo.fields.TryGetValue(wm.RectMemNames[i], out fi))
                    {
                        fi.SetValue(wm.UpdateSptInstance, wm.RectMems[i]);
                    }
                    else
                        Debug.LogWarning(string.Format("{0}无法找到绑定变量{1}\n", wm.UpdateSptInstance.GetType().ToString(), wm.RectMemNames[i]));
                }
            }
            // Object List
            if(wm.ObjectListNames != null)
            {
                // i serves both as the position in ObjectListNames and as the slot number,
                // matching the order in which UpdateScriptToWrapMono assigned slots. A name at
                // index 4 or beyond reaches the default case.
                for(int i = 0; i < wm.ObjectListNames.Count; i++)
                {
                    FieldInfo fi;
                    if(wm.UpdateSptInfo.fields.TryGetValue(wm.ObjectListNames[i], out fi))
                    {
                        switch(i)
                        {
                            case 0: fi.SetValue(wm.UpdateSptInstance, wm.ObjectList0); break;
                            case 1: fi.SetValue(wm.UpdateSptInstance, wm.ObjectList1); break;
                            case 2: fi.SetValue(wm.UpdateSptInstance, wm.ObjectList2); break;
                            case 3: fi.SetValue(wm.UpdateSptInstance, wm.ObjectList3); break;
                            // Names that overflowed on save are still in the list, so the same
                            // field is reported both when saving and here.
                            default: error += string.Format("ObjectList的变量数量过多，{0}无法被使用!\n", fi.Name); break;
                        }
                    }
                    else
                        error += string.Format("{0}无法找到绑定变量{1}\n", wm.UpdateSptInstance.GetType().ToString(), wm.ObjectListNames[i]);
                }
            }
            // Transform List
            if(wm.TransformListNames != null)
            {
                // Three slots. The field receives the stored Transform[] reference itself, so its
                // declared type must still accept a Transform[].
                for(int i = 0; i < wm.TransformListNames.Count; i++)
                {
                    FieldInfo fi;
                    if(wm.UpdateSptInfo.fields.TryGetValue(wm.TransformListNames[i], out fi))
                    {
                        switch(i)
                        {
                            case 0: fi.SetValue(wm.UpdateSptInstance, wm.TransformList0); break;
                            case 1: fi.SetValue(wm.UpdateSptInstance, wm.TransformList1); break;
                            case 2: fi.SetValue(wm.UpdateSptInstance, wm.TransformList2); break;
                            default: error += string.Format("TransformList的变量数量过多，{0}无法被使用!\n", fi.Name); break;
                        }
                    }
                    else
                        error += string.Format("{0}无法找到绑定变量{1}\n", wm.UpdateSptInstance.GetType().ToString(), wm.TransformListNames[i]);
                }
            }
            // String List
            if(wm.StringListNames != null)
            {
                // The string, int, float and bool arrays have two slots each, so the third name of
                // a kind lands in the default case.
                for(int i = 0; i < wm.StringListNames.Count; i++)
                {
                    FieldInfo fi;
                    if(wm.UpdateSptInfo.fields.TryGetValue(wm.StringListNames[i], out fi))
                    {
                        switch(i)
                        {
                            case 0: fi.SetValue(wm.UpdateSptInstance, wm.StringList0); break;
                            case 1: fi.SetValue(wm.UpdateSptInstance, wm.StringList1); break;
                            default: error += string.Format("StringList的变量数量过多，{0}无法被使用!\n", fi.Name); break;
                        }
                    }
                    else
                        error += string.Format("{0}无法找到绑定变量{1}\n", wm.UpdateSptInstance.GetType().ToString(), wm.StringListNames[i]);
                }
            }


            // Int List
            if(wm.IntListNames != null)
            {
                // Same slot rule as the string arrays: index 0 maps to IntList0, index 1 to
                // IntList1.
                for(int i = 0; i < wm.IntListNames.Count; i++)
                {
                    FieldInfo fi;
                    if(wm.UpdateSptInfo.fields.TryGetValue(wm.IntListNames[i], out fi))
                    {
                        switch(i)
                        {
                            case 0: fi.SetValue(wm.UpdateSptInstance, wm.IntList0); break;
                            case 1: fi.SetValue(wm.UpdateSptInstance, wm.IntList1); break;
                            default: error += string.Format("IntList的变量数量过多，{0}无法被使用!\n", fi.Name); break;
                        }
                    }
                    else
                        error += string.Format("{0}无法找到绑定变量{1}\n", wm.UpdateSptInstance.GetType().ToString(), wm.IntListNames[i]);
                }
            }
            // Float List
            if(wm.FloatListNames != null)
            {
                for(int i = 0; i < wm.FloatListNames.Count; i++)
                {
                    FieldInfo fi;
                    if(wm.UpdateSptInfo.fields.TryGetValue(wm.FloatListNames[i], out fi))
                    {
                        switch(i)
                        {
                            case 0: fi.SetValue(wm.UpdateSptInstance, wm.FloatList0); break;
                            case 1: fi.SetValue(wm.UpdateSptInstance, wm.FloatList1); break;
                            default: error += string.Format("FloatList的变量数量过多，{0}无法被使用!\n", fi.Name); break;
                        }
                    }
                    else
                        error += string.Format("{0}无法找到绑定变量{1}\n", wm.UpdateSptInstance.GetType().ToString(), wm.FloatListNames[i]);
                }
            }
            // Bool List
            if(wm.BoolListNames != null)
            {
                // This is the last category. An exception in any earlier loop means this loop
                // never runs.
                for(int i = 0; i < wm.BoolListNames.Count; i++)
                {
                    FieldInfo fi;
                    if(wm.UpdateSptInfo.fields.TryGetValue(wm.BoolListNames[i], out fi))
                    {
                        switch(i)
                        {
                            case 0: fi.SetValue(wm.UpdateSptInstance, wm.BoolList0); break;
                            case 1: fi.SetValue(wm.UpdateSptInstance, wm.BoolList1); break;
                            default: error += string.Format("BoolList的变量数量过多，{0}无法被使用!\n", fi.Name); break;
                        }
                    }
                    else
                        error += string.Format("{0}无法找到绑定变量{1}\n", wm.UpdateSptInstance.GetType().ToString(), wm.BoolListNames[i]);
                }
            }
        }
        catch(Exception e)
        {
            // Logged rather than returned, so Awake sees only the array messages gathered before
            // the failure.
            Debug.LogException(e);
        }
        return error;
    }

    // 将Update脚本中的内容存储起来
    public static string UpdateScriptToWrapMono(WrapMono wm)
    {
        // 先清空变量
        wm.ObjectMemNames = null;
        // Every stored list and slot is reset first, so fields removed from the script leave no
        // stale entries, and categories with no matching field stay null rather than empty.
        wm.ObjectMems = null;
        wm.StringMemNames = null;
        wm.StringMems = null;
        wm.IntMemNames = null;
        wm.IntMems = null;
        wm.FloatMemNames = null;
        wm.FloatMems = null;
        wm.ByteMemNames = null;
        wm.ByteMems = null;
        wm.BoolMemNames = null;
        wm.BoolMems = null;
        wm.EnumMemNames = null;
        wm.EnumMems = null;
        wm.EnumTypes = null;
        wm.Vec2MemNames = null;
        wm.Vec2Mems = null;
        wm.Vec3MemNames = null;
        wm.Vec3Mems = null;
        wm.Vec4MemNames = null;
        wm.Vec4Mems = null;
        wm.QuatMemNames = null;
        wm.QuatMems = null;
        wm.Mat4x4MemNames = null;
        wm.Mat4x4Mems = null;
        wm.RectMemNames = null;
        wm.RectMems = null;
        wm.ObjectListNames = null;
        wm.ObjectList0 = null;
        wm.ObjectList1 = null;
        wm.ObjectList2 = null;
        wm.ObjectList3 = null;
        wm.TransformListNames = null;
        wm.TransformList0 = null;
        wm.TransformList1 = null;
        wm.TransformList2 = null;
        wm.StringListNames = null;
        wm.StringList0 = null;
        wm.StringList1 = null;
        wm.IntListNames = null;
        wm.IntList0 = null;
        wm.IntList1 = null;
        wm.FloatListNames = null;
        wm.FloatList0 = null;
        wm.FloatList1 = null;
        wm.BoolListNames = null;
        wm.BoolList0 = null;
        wm.BoolList1 = null;
        string error = string.Empty;
        // 重新读取绑定的变量
        try
        {
            // Reads the live instance, so UpdateSptInstance must be set beforehand. If it is null,
            // the exception is logged below and every list ends up null. GetFields order decides
            // the index pairing and the array slot numbers that bindMembers relies on.
            FieldInfo[] fields = wm.UpdateSptInstance.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            foreach(FieldInfo fi in fields)
            {
                // 无需绑定的变量
                if(hideMember(fi))
                    continue;

                // Object类型是从Object继承的
                if(typeof(UnityEngine.Object).IsAssignableFrom(fi.FieldType))
                {
                    // Every field whose type derives from UnityEngine.Object lands here, including
                    // Transform, GameObject and script references, so they all share one pair of
                    // lists. bindMembers' IsInstanceOfType check decides later which stored object
                    // fits which field.
                    if(wm.ObjectMemNames == null)
                    {
                        wm.ObjectMemNames = new List<string>();
                        wm.ObjectMems = new List<UnityEngine.Object>();
                    }
                    wm.ObjectMemNames.Add(fi.Name);
                    // The as cast stores null for an unassigned reference, and bindMembers later
                    // skips those entries.
                    wm.ObjectMems.Add(fi.GetValue(wm.UpdateSptInstance) as UnityEngine.Object);
                }
                else if(fi.FieldType == typeof(string))
                {
                    if(wm.StringMemNames == null)
                    {
                        wm.StringMemNames = new List<string>();
                        wm.StringMems = new List<string>();
                    }
                    wm.StringMemNames.Add(fi.Name);
                    // A null string is stored as null and is skipped when binding.
                    wm.StringMems.Add((string)fi.GetValue(wm.UpdateSptInstance));
                }
                else if(fi.FieldType == typeof(int))
                {
                    if(wm.IntMemNames == null)
                    {
                        wm.IntMemNames = new List<string>();
                        wm.IntMems = new List<int>();
                    }
                    wm.IntMemNames.Add(fi.Name);
                    // The unboxing casts here and below cannot fail, because each branch matched
                    // the field type exactly.
                    wm.IntMems.Add((int)fi.GetValue(wm.UpdateSptInstance));
                }
                else if(fi.FieldType == typeof(float))
                {
                    if(wm.FloatMemNames == null)
                    {
                        wm.FloatMemNames = new List<string>();
                        wm.FloatMems = new List<float>();
                    }
                    wm.FloatMemNames.Add(fi.Name);
                    wm.FloatMems.Add((float)fi.GetValue(wm.UpdateSptInstance));
                }
                else if(fi.FieldType == typeof(bool))
                {
                    if(wm.BoolMemNames == null)
                    {
                        wm.BoolMemNames = new List<string>();
                        wm.BoolMems = new List<bool>();
                    }
                    wm.BoolMemNames.Add(fi.Name);
                    wm.BoolMems.Add((bool)fi.GetValue(wm.UpdateSptInstance));
                }
                else if(fi.FieldType == typeof(byte))
                {
                    if(wm.ByteMemNames == null)
                    {
                        wm.ByteMemNames = new List<string>();
                        wm.ByteMems = new List<byte>();
                    }
                    wm.ByteMemNames.Add(fi.Name);
                    wm.ByteMems.Add((byte)fi.GetValue(wm.UpdateSptInstance));
                }
                else if(fi.FieldType.IsEnum)
                {
                    if(wm.EnumMemNames == null)
                    {
                        wm.EnumMemNames = new List<string>();
                        wm.EnumMems = new List<string>();
                        wm.EnumTypes = new List<string>();
                    }
                    wm.EnumMemNames.Add(fi.Name);
                    // A value named Idle is stored as "Idle". An undefined value such as 5 is
                    // stored as "5", which Enum.Parse also accepts.
                    wm.EnumMems.Add(fi.GetValue(wm.UpdateSptInstance).ToString());
                    // Type.ToString gives the namespace-qualified name with '+' for nested types,
                    // the form that Assembly.GetType in bindMembers looks up.
                    wm.EnumTypes.Add(fi.FieldType.ToString());
                }
                else if(fi.FieldType == typeof(Vector2))
                {
                    if(wm.Vec2MemNames == null)
                    {
                        wm.Vec2MemNames = new List<string>();
                        wm.Vec2Mems = new List<Vector2>();
                    }
                    wm.Vec2MemNames.Add(fi.Name);
                    wm.Vec2Mems.Add((Vector2)fi.GetValue(wm.UpdateSptInstance));
                }
                else if(fi.FieldType == typeof(Vector3))
                {
                    if(wm.Vec3MemNames == null)
                    {
                        wm.Vec3MemNames = new List<string>();
                        wm.Vec3Mems = new List<Vector3>();
                    }
                    wm.Vec3MemNames.Add(fi.Name);
                    wm.Vec3Mems.Add((Vector3)fi.GetValue(wm.UpdateSptInstance));
                }
                else if(fi.FieldType == typeof(Vector4))
                {
                    if(wm.Vec4MemNames == null)
                    {
                        wm.Vec4MemNames = new List<string>();
                        wm.Vec4Mems = new List<Vector4>();
                    }
                    wm.Vec4MemNames.Add(fi.Name);
                    wm.Vec4Mems.Add((Vector4)fi.GetValue(wm.UpdateSptInstance));
                }
                else if(fi.FieldType == typeof(Quaternion))
                {
                    if(wm.QuatMemNames == null)
                    {
                        wm.QuatMemNames = new List<string>();
                        wm.QuatMems = new List<Quaternion>();
                    }
                    wm.QuatMemNames.Add(fi.Name);
                    wm.QuatMems.Add((Quaternion)fi.GetValue(wm.UpdateSptInstance));
                }
                else if(fi.FieldType == typeof(Matrix4x4))
                {
                    if(wm.Mat4x4MemNames == null)
                    {
                        wm.Mat4x4MemNames = new List<string>();
                        wm.Mat4x4Mems = new List<Matrix4x4>();
                    }
                    wm.Mat4x4MemNames.Add(fi.Name);
                    wm.Mat4x4Mems.Add((Matrix4x4)fi.GetValue(wm.UpdateSptInstance));
                }
                else if(fi.FieldType == typeof(Rect))
                {
                    if(wm.RectMemNames == null)
                    {
                        wm.RectMemNames = new List<string>();
                        wm.RectMems = new List<Rect>();
                    }
                    wm.RectMemNames.Add(fi.Name);
                    wm.RectMems.Add((Rect)fi.GetValue(wm.UpdateSptInstance));
                }
                else if(fi.FieldType == typeof(UnityEngine.Object[]))
                {
                    // Only fields declared exactly as UnityEngine.Object[] match. A GameObject[]
                    // field matches no branch, and because its type name holds no "List", it is
                    // dropped without any message.
                    if(wm.ObjectListNames == null)
                    {
                        wm.ObjectListNames = new List<string>();
                    }

                    // The slot is chosen from the count before this name is added, so the n-th
                    // Object[] field, counting from 0, goes to ObjectList{n}. With four already
                    // stored, the fifth gets only an error message.
                    switch(wm.ObjectListNames.Count)
                    {
                        case 0: wm.ObjectList0 = fi.GetValue(wm.UpdateSptInstance) as UnityEngine.Object[]; break;
                        case 1: wm.ObjectList1 = fi.GetValue(wm.UpdateSptInstance) as UnityEngine.Object[]; break;
                        case 2: wm.ObjectList2 = fi.GetValue(wm.UpdateSptInstance) as UnityEngine.Object[]; break;
                        case 3: wm.ObjectList3 = fi.GetValue(wm.UpdateSptInstance) as UnityEngine.Object[]; break;
                        default: error += string.Format("ObjectList的变量数量过多，{0}无法被保存!\n", fi.Name); break;
                    }
                    // Appending after the switch keeps overflow names in the list, which
                    // bindMembers then reports again by index.
                    wm.ObjectListNames.Add(fi.Name);
                }
                else if(fi.FieldType == typeof(Transform[]))
                {
                    if(wm.TransformListNames == null)
                    {
                        wm.TransformListNames = new List<string>();
                    }

                    // Same count-then-append scheme with three Transform slots.
                    switch(wm.TransformListNames.Count)
                    {
                        case 0: wm.TransformList0 = fi.GetValue(wm.UpdateSptInstance) as Transform[]; break;
                        case 1: wm.TransformList1 = fi.GetValue(wm.UpdateSptInstance) as Transform[]; break;
                        case 2: wm.TransformList2 = fi.GetValue(wm.UpdateSptInstance) as Transform[]; break;
                        default: error += string.Format("TransformList的变量数量过多，{0}无法被保存!\n", fi.Name); break;
                    }
                    wm.TransformListNames.Add(fi.Name);
                }
                else if(fi.FieldType == typeof(string[]))
                {
                    // The string, int, float and bool arrays follow the same scheme with two slots
                    // each.
                    if(wm.StringListNames == null)
                    {
                        wm.StringListNames = new List<string>();
                    }

                    switch(wm.StringListNames.Count)
                    {
                        case 0: wm.StringList0 = fi.GetValue(wm.UpdateSptInstance) as string[]; break;
                        case 1: wm.StringList1 = fi.GetValue(wm.UpdateSptInstance) as string[]; break;
                        default: error += string.Format("StringList的变量数量过多，{0}无法被保存!\n", fi.Name); break;
                    }
                    wm.StringListNames.Add(fi.Name);
                }
                else if(fi.FieldType == typeof(int[]))
                {
                    if(wm.IntListNames == null)
                    {
                        wm.IntListNames = new List<string>();
                    }

                    switch(wm.IntListNames.Count)
                    {
                        case 0: wm.IntList0 = fi.GetValue(wm.UpdateSptInstance) as int[]; break;
                        case 1: wm.IntList1 = fi.GetValue(wm.UpdateSptInstance) as int[]; break;
                        default: error += string.Format("IntList的变量数量过多，{0}无法被保存!\n", fi.Name); break;
                    }
                    wm.IntListNames.Add(fi.Name);
                }
                else if(fi.FieldType == typeof(float[]))
                {
                    if(wm.FloatListNames == null)
                    {
                        wm.FloatListNames = new List<string>();
                    }

                    switch(wm.FloatListNames.Count)
                    {
                        case 0: wm.FloatList0 = fi.GetValue(wm.UpdateSptInstance) as float[]; break;
                        case 1: wm.FloatList1 = fi.GetValue(wm.UpdateSptInstance) as float[]; break;
                        default: error += string.Format("FloatList的变量数量过多，{0}无法被保存!\n", fi.Name); break;
                    }
                    wm.FloatListNames.Add(fi.Name);
                }
                else if(fi.FieldType == typeof(bool[]))
                {
                    if(wm.BoolListNames == null)
                    {
                        wm.BoolListNames = new List<string>();
                    }

                    switch(wm.BoolListNames.Count)
                    {
                        case 0: wm.BoolList0 = fi.GetValue(wm.UpdateSptInstance) as bool[]; break;
                        case 1: wm.BoolList1 = fi.GetValue(wm.UpdateSptInstance) as bool[]; break;
                        default: error += string.Format("BoolList的变量数量过多，{0}无法被保存!\n", fi.Name); break;
                    }
                    wm.BoolListNames.Add(fi.Name);
                }
                else if(fi.FieldType.ToString().IndexOf("List") >= 0)
                {
                    // Reached for any other field type whose ToString contains "List". A List<int>
                    // shows as System.Collections.Generic.List`1[System.Int32], and a user type
                    // with List in its name also matches. Such a field is not saved.
                    error += string.Format("{0} 请用Array代替List", fi.Name);
                }
            }
        }
        catch(Exception e)
        {
            // A failure part-way leaves the lists filled up to the failing field, and the rest
            // stay null.
            Debug.LogException(e);
        }
        // Empty text means no array overflow and no List-typed field was met. Unsupported field
        // types are not reported.
        return error;
    }

    /// <summary>
    /// Decides which fields take part in saving and in getValidNames: public fields unless marked
    /// HideInInspector, and non-public fields only when marked SerializeField. bindMembers does not
    /// consult it and matches names against all instance fields.
    /// </summary>
    static bool hideMember(FieldInfo fi)
    {
        bool hide = false;
        if(fi.IsPublic)
        {
            hide = false;
            object[] attr = fi.GetCustomAttributes(false);
            if(attr != null && attr.Length > 0)
            {
                foreach(var att in attr)
                {
                    // The first HideInInspector settles the result. No other attribute,
                    // NonSerialized included, hides a public field here.
                    if(att.GetType() == typeof(HideInInspector))
                    {
                        hide = true;
                        break;
                    }
                }
            }
        }
        else
        {
            hide = true;
            object[] attr = fi.GetCustomAttributes(false);
            if(attr != null && attr.Length > 0)
            {
                foreach(var att in attr)
                {
                    // Protected and internal fields count as non-public too, so they also need
                    // SerializeField to be saved.
                    if(att.GetType() == typeof(SerializeField))
                    {
                        hide = false;
                        break;
                    }
                }
            }
        }
        return hide;
    }

    // 获得所有可绑定的变量名称
    public static List<string> getValidNames(MonoBehaviour usptIns)
    {
        // Applies the same filter as UpdateScriptToWrapMono, in GetFields order, but without its
        // type checks, so a name is listed even for a field whose type has no storage here.
        List<string> names = new List<string>();
        FieldInfo[] fields = usptIns.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        foreach(FieldInfo fi in fields)
        {
            if(hideMember(fi))
                continue;
            names.Add(fi.Name);
        }
        return names;
    }
}
