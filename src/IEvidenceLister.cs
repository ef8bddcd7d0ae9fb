/*
 * Lets a type expose its evidence as an enumerable sequence of SCItem.
 */
using System.Collections.Generic;
using MIVEFEN.F260;

public interface IEvidenceLister
{
    IEnumerable<SCItem> GetEvidence();
}
