// Stand-in for the game's native plug-in bridge: no store or Twitter account, so each request answers with its failure callback.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace NativePlugin
{
    public static class NativeInterfacePlugin
    {
        // For tests only: the next purchase is paid for instead of failing.
        public static bool NextPurchaseSucceeds;

        static readonly List<string> unconsumed = new List<string>();

        // The native side needs no set-up here.
        public static void InitPlugin() { }

        public static void twitterUpdateStatus(string message)
        {
            Answer("tweetErrorCallback", "no Twitter account");
        }

        public static void twitterUpdateStatusWithImage(string message, byte[] image, long length)
        {
            Answer("tweetWithImgErrorCallback", "no Twitter account");
        }

        public static void getProductList()
        {
            Answer("responseProductListResultSuccess", "[]");
        }

        public static void requestPurchase(string productId)
        {
            if (NextPurchaseSucceeds)
            {
                NextPurchaseSucceeds = false;
                unconsumed.Add(productId);
                Answer("responsePurchaseResultSuccess", productId);
            }
            else
            {
                Answer("responsePurchaseResultError", "cancelled");
            }
        }

        public static void requestConsumeProduct()
        {
            if (unconsumed.Count == 0)
            {
                Answer("responseConsumeProductResultError", "no purchase to consume");
                return;
            }
            string productId = unconsumed[0];
            unconsumed.RemoveAt(0);
            Answer("responseConsumeProductResultSuccess", productId);
        }

        public static string GetBuildTime()
        {
            return File.GetLastWriteTime(typeof(NativeInterfacePlugin).Assembly.Location).ToString("yyyy/MM/dd HH:mm:ss");
        }

        // Like UnitySendMessage: the message goes by name to each live object whose scripts declare it.
        static void Answer(string method, string message)
        {
            var done = new HashSet<GameObject>();
            foreach (MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)))
            {
                if (mb.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic) != null
                    && done.Add(mb.gameObject))
                    mb.SendMessage(method, message, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
