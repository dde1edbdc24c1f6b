// Stand-in for iTween: tweens are components on their target that advance with Time and report by message name.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs only moves, value tweens, rotations and shakes, each as an iTween component that checks the
/// shared tweens list every Update; any easetype but linear falls back to the out-exponential curve
/// here, unlike iTween, which eases by the named curve.
/// </summary>
public class iTween : MonoBehaviour
{
    public enum EaseType { linear }

    enum Kind { Move, Value, Rotate, Shake }

    // Every running tween's arguments; a tween whose table leaves this list stops.
    public static List<Hashtable> tweens = new List<Hashtable>();

    Kind kind;
    Hashtable args;
    float delay, time, elapsed;
    bool started, linear, local;
    Vector3 start, end;

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable();
        // An odd count of arguments silently drops the last one here, unlike iTween, which logs an
        // error and returns null.
        for (int i = 0; i + 1 < args.Length; i += 2)
            h[args[i]] = args[i + 1];
        return h;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move); }

    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value); }

    public static void RotateTo(GameObject target, Vector3 rotation, float time)
    {
        Launch(target, Hash("rotation", rotation, "time", time), Kind.Rotate);
    }

    public static void ShakePosition(GameObject target, Vector3 amount, float time)
    {
        Launch(target, Hash("amount", amount, "time", time), Kind.Shake);
    }

    public static void Stop() { tweens.Clear(); }

    public static void Stop(GameObject target) { tweens.RemoveAll(h => h["target"] == (object)target); }

    public static void StopByName(string name) { tweens.RemoveAll(h => (h["name"] as string) == name); }

    static void Launch(GameObject target, Hashtable args, Kind kind)
    {
        if (target == null) return;
        args["target"] = target;
        tweens.Add(args);
        var t = target.AddComponent<iTween>();
        t.kind = kind;
        t.args = args;
        t.delay = Num(args["delay"], 0f);
        t.time = Num(args["time"], 1f);
        object ease = args["easetype"];
        t.linear = ease != null && ease.ToString() == "linear";
        t.local = args["islocal"] is bool b && b;
    }

    static float Num(object o, float fallback) { return o == null ? fallback : Convert.ToSingle(o); }

    void Update()
    {
        if (!tweens.Contains(args))
        {
            Destroy(this);
            return;
        }
        if (delay > 0f)
        {
            delay -= Time.deltaTime;
            return;
        }
        if (!started) Begin();
        elapsed += Time.deltaTime;
        float p = time <= 0f ? 1f : Mathf.Clamp(elapsed / time, 0f, 1f);
        // Without an easetype the ease is out-exponential, as in iTween.
        Apply(p, linear || p >= 1f ? p : 1f - Mathf.Pow(2f, -10f * p));
        if (p < 1f || !tweens.Contains(args)) return;
        tweens.Remove(args);
        Destroy(this);
        Send("oncomplete", "oncompletetarget", null);
    }

    void Begin()
    {
        started = true;
        Transform tr = transform;
        switch (kind)
        {
            case Kind.Move:
                start = local ? tr.localPosition : tr.position;
                // A "z" entry is ignored and a Transform given as "position" leaves the target
                // where it is in this stub, while iTween's MoveTo honours both.
                end = args["position"] is Vector3 pos ? pos : start;
                if (args["x"] != null) end.x = Num(args["x"], 0f);
                if (args["y"] != null) end.y = Num(args["y"], 0f);
                if (args["speed"] != null && args["time"] == null)
                    time = (end - start).magnitude / Num(args["speed"], 1f);
                break;
            case Kind.Rotate:
                start = tr.rotation.eulerAngles;
                end = (Vector3)args["rotation"];
                break;
            case Kind.Shake:
                start = tr.position;
                end = (Vector3)args["amount"];
                break;
        }
    }

    void Apply(float p, float e)
    {
        Transform tr = transform;
        switch (kind)
        {
            case Kind.Move:
                Vector3 v = start + (end - start) * e;
                if (local) tr.localPosition = v; else tr.position = v;
                Send("onupdate", "onupdatetarget", null);
                break;
            case Kind.Value:
                object from = args["from"], to = args["to"];
                object value;
                if (from is double || to is double)
                    value = Convert.ToDouble(from) + (Convert.ToDouble(to) - Convert.ToDouble(from)) * e;
                else
                    value = Num(from, 0f) + (Num(to, 0f) - Num(from, 0f)) * e;
                Send("onupdate", "onupdatetarget", value);
                break;
            case Kind.Rotate:
                tr.rotation = Quaternion.Euler(Angle(start.x, end.x, e), Angle(start.y, end.y, e), Angle(start.z, end.z, e));
                break;
            case Kind.Shake:
                float left = 1f - p;
                tr.position = start + new Vector3(Shake(end.x), Shake(end.y), Shake(end.z)) * left;
                break;
        }
    }

    static float Shake(float amount) { return UnityEngine.Random.Range(-amount, amount); }

    // Turns the shorter way round, as a rotation tween does.
    static float Angle(float a, float b, float e)
    {
        float d = ((b - a) % 360f + 540f) % 360f - 180f;
        return a + d * e;
    }

    void Send(string key, string targetKey, object value)
    {
        string method = args[key] as string;
        if (string.IsNullOrEmpty(method)) return;
        GameObject target = args[targetKey] as GameObject ?? gameObject;
        target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
    }
}
