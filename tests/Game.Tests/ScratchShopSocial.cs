using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Scratch driver for helper shop-social-2 (removed before hand-back).
public class ScratchShopSocial
{
    [Fact]
    public void Scratch()
    {
        string cmds = Environment.GetEnvironmentVariable("SCRATCH");
        if (cmds == null) return;
        using (var log = new StreamWriter("/tmp/ss2/out.txt") { AutoFlush = true })
        {
            Host.LogWriter = log;
            using (var s = new PlayerSession())
            {
                Host.LogWriter = log;
                foreach (string line in File.ReadAllLines(cmds))
                {
                    if (line.Trim() == "" || line.StartsWith("#")) continue;
                    log.WriteLine(">>> " + line);
                    string[] p = line.Split(' ');
                    try
                    {
                        switch (p[0])
                        {
                            case "switch":
                                Type t = typeof(PageRoot).Assembly.GetType(p[2]);
                                object[] args = p.Skip(3).Select(a => a == "true" || a == "false" ? (object)(a == "true") : (object)int.Parse(a)).ToArray();
                                var task = (ConnectionTask)Activator.CreateInstance(t, args);
                                try { Singleton<PageSwitchManager>.Instance.SwitchPage(p[1], PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, task); } catch (Exception e) { log.WriteLine("SWITCH EXC " + e.Message); }
                                s.Player.Run();
                                break;
                            case "tap":
                                log.WriteLine(s.Player.Tap(p[1]) ? "tapped" : "NO BUTTON");
                                s.Player.Run();
                                break;
                            case "screen":
                                log.WriteLine(s.Screen);
                                break;
                            case "hist":
                                log.WriteLine("history top: " + PageRoot.PeekHistory());
                                break;
                            case "anim":
                                var ag = s.Player.Find(p[1]);
                                log.WriteLine("anim " + (ag == null ? "no obj" : ag.animation == null ? "no anim" : string.Join(",", ag.animation.Cast<AnimationState>().Select(a => a.name))));
                                break;
                            case "state":
                                var psm = Singleton<PageSwitchManager>.Instance;
                                log.WriteLine("state " + typeof(PageSwitchManager).GetField("state", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(psm) + " noMessage " + UICustomButtonMessage.noMessage + " switching " + psm.IsPageSwitching());
                                break;
                            case "find":
                                var fg = s.Player.Find(p[1]);
                                string fp = fg == null ? "null" : fg.name; for (var tr = fg == null ? null : fg.transform.parent; tr != null; tr = tr.parent) fp = tr.name + "/" + fp;
                                log.WriteLine("found " + fp + " layer " + (fg == null ? -1 : fg.layer) + " comps " + (fg == null ? "" : string.Join(",", fg.GetComponents<Component>().Select(c => c.GetType().Name))));
                                break;
                            case "wait":
                                for (float w = 0; w < float.Parse(p[1]); w += Player.FrameTime) Host.Step(Player.FrameTime);
                                s.Player.Run();
                                break;
                            case "input":
                                s.Player.Find(p[1]).GetComponent<UIInput>().value = line.Substring(line.IndexOf(p[1]) + p[1].Length).Trim();
                                break;
                            case "requests":
                                log.WriteLine(string.Join(" ", s.Requests()));
                                break;
                        }
                    }
                    catch (Exception e) { log.WriteLine("EXC " + e); }
                }
            }
        }
    }
}
