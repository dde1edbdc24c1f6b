/*
 * A string extension that turns the six listed spellings of an HTML line-break tag into a line
 * break, or into a replacement the caller gives, for text shown in UI labels.
 */
using System;

/// <summary>
/// UILabel関連の文字列処理を行うクラス
/// </summary>
public static class UILabelUtility
{
    /// <summary>
    /// タグ改行などを書式付改行に変換する
    /// </summary>
    public static string ReplaceNewLine(this string str, string replacement = "nl")
    {
        // The marker "nl" stands for the platform newline, and any other replacement is inserted
        // literally.
        if (replacement == "nl")
        {
            replacement = Environment.NewLine;
        }

        str = str.Replace("<br>", replacement);
        str = str.Replace("<br/>", replacement);
        str = str.Replace("<br />", replacement);
        str = str.Replace("<BR>", replacement);
        str = str.Replace("<BR/>", replacement);
        str = str.Replace("<BR />", replacement);

        return str;
    }
}
