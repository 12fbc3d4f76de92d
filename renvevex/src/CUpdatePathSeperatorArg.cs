/*
 * Bundles a file store ID with a find string and its replacement, passed as an IArguments object;
 * both strings default to empty.
 */
using dmsHelper;

namespace renvevex;

internal class CUpdatePathSeperatorArg : IArguments {
  private int miFileStoreID;
  private string msFind = string.Empty;
  private string msReplaceWith = string.Empty;

  public int FileStoreID {
    get => this.miFileStoreID;
    set => this.miFileStoreID = value;
  }

  public string Find {
    get => this.msFind;
    set => this.msFind = value;
  }

  public string ReplaceWith {
    get => this.msReplaceWith;
    set => this.msReplaceWith = value;
  }
}
