/*
 * Loads a newline-separated word list from StreamingAssets when the singleton wakes, and checks
 * text against it. Where the StreamingAssets path is a URL, the list comes through a WWW
 * coroutine, so it may not be ready right after Awake, and CheckForNaughtyWords throws until it
 * is. Matching is case-insensitive and by whole string or whole space-separated word, never by
 * substring.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class NaughtyListHelper : SingletonMonoBehaviour<NaughtyListHelper>
{
    private List<string> m_WordList;

    public override void Awake()
    {
        base.Awake();
        var path = System.IO.Path.Combine( Application.streamingAssetsPath, "Lists/NaughtyWords.csv" );
        if (path.Contains( "://" ))
        {
            StartCoroutine( LoadWordListWWW() );
        }
        else
        {
            LoadWordList( System.IO.File.ReadAllText( path ) );
        }
    }

    private IEnumerator LoadWordListWWW()
    {
        var www = new WWW(Application.streamingAssetsPath + @"/Lists/NaughtyWords.csv");
        yield return www;

        if (String.IsNullOrEmpty( www.error ))
        {
            LoadWordList( www.text );
        }
        else
        {
            Debug.LogError( "Error while loading NaughtyWordList: " + www.error );
        }
    }

    private void LoadWordList(string wordList)
    {
        // Carriage returns are stripped so a file saved with CRLF endings still matches exactly.
        m_WordList = new List<string>( wordList.Split( '\n' ) );
        // strip the \r from each entry
        for (int i = 0; i < m_WordList.Count; i++)
        {
            m_WordList[ i ] = m_WordList[ i ].Replace( "\r", string.Empty );
        }
        Debug.Log( string.Format( "Loaded {0} naughty words. {1}, {2}...", m_WordList.Count, m_WordList[ 0 ], m_WordList[ m_WordList.Count - 1 ] ) );
    }

    public bool IsOnNaughtyList(string text)
    {
        return !string.IsNullOrEmpty( CheckForNaughtyWords( text ) );
    }

    public string CheckForNaughtyWords(string text)
    {
        if (m_WordList == null)
        {
            throw new Exception( "Why haven't we loaded the naughty word list yet!?!" );
        }

        text = text.Trim();

        for (int i = 0; i < m_WordList.Count; i++)
        {
            // Returns the stored entry, not the input, so the casing follows the list.
            if (text.Equals( m_WordList[ i ], StringComparison.OrdinalIgnoreCase ))
            {
                // exact match, early-out.
                return m_WordList[ i ];
            }
        }

        // Otherwise each space-separated piece is checked by recursion; the pieces hold no spaces,
        // so it goes one level deep. E.g. "foo bar" with "BAR" listed returns "BAR".
        if (text.Contains( " " ))
        {
            var split = text.Split( ' ' );
            for (int i = 0; i < split.Length; i++)
            {
                string word = CheckForNaughtyWords( split[ i ] );
                if (!string.IsNullOrEmpty( word ))
                {
                    return word;
                }
            }
        }

        return null;
    }
}
