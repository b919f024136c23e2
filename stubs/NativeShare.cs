// Stand-in for the NativeShare plug-in (the device's share sheet): Share logs what would be shared.
using System.Collections.Generic;
using UnityEngine;

namespace NativeShareNamespace
{
    /// <summary>
    /// Declared so that the scripts' `using NativeShareNamespace;` resolves across assemblies.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

public class NativeShare
{
    private readonly List<string> _files = new List<string>();
    private string _subject, _title, _text;

    public NativeShare SetSubject(string subject)
    {
        _subject = subject;
        return this;
    }

    public NativeShare SetTitle(string title)
    {
        _title = title;
        return this;
    }

    public NativeShare SetText(string text)
    {
        _text = text;
        return this;
    }

    public NativeShare AddFile(string filePath)
    {
        _files.Add(filePath);
        return this;
    }

    public void Share() =>
        Debug.Log($"Share: subject '{_subject}', title '{_title}', text '{_text}', files {string.Join(", ", _files)}");
}
