/*
 * A callback that the form invokes to show the fields dictionary.
 */
using System;

namespace RennoTra.Forms
{
    public interface IFieldsDictionary
    {
        Action ShowFieldsDictionary { get; set; }
    }
}
