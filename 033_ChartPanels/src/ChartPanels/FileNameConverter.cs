/*
 * Turns a path string into a display name for a binding. Blank or non-string values pass through
 * unchanged. When FallbackWhenMissing is set, a path to a missing file is replaced by
 * FallbackText. Otherwise the file name is returned with or without its extension, depending on
 * StripExtension.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using Utils.Common;

namespace ChartPanels;

/// <summary>Конвертер имени файла.</summary>
public sealed class FileNameConverter : IValueConverter
{
    private bool stripExtension;

    private bool fallbackWhenMissing;

    private string fallbackText = string.Empty;

    public bool StripExtension
    {
        get
        {
            return stripExtension;
        }
        set
        {
            stripExtension = value;
        }
    }

    public bool FallbackWhenMissing
    {
        get
        {
            return fallbackWhenMissing;
        }
        set
        {
            fallbackWhenMissing = value;
        }
    }

    public string FallbackText
    {
        get
        {
            return fallbackText;
        }
        set
        {
            fallbackText = value;
        }
    }

    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        object? result;
        // The checks run in this order, so the file existence test happens before any name is
        // taken from the path; for example "C:\data\ES.csv" gives "ES.csv", or "ES" when
        // StripExtension is set.
        if (!(value is string text) || text.IsNullOrWhiteSpace())
        {
            result = value;
        }
        else if (FallbackWhenMissing && !File.Exists(text))
        {
            result = FallbackText;
        }
        else if (!StripExtension)
        {
            string fileName = Path.GetFileName(text);
            result = fileName;
        }
        else
        {
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(text);
            result = fileNameWithoutExtension;
        }

        return result!;
    }

    /// <summary>
    /// One-way only: converting a name back into a path is not supported.
    /// </summary>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
