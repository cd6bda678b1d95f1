/*
 * Holds the parsed command-line flags in one lazily created, shared instance. load must run before
 * the lookups, because isArg, arg and args only search the flag and value pairs that load has
 * appended to _args.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class PArgumentsSingleton
{
    private static PArgumentsSingleton instance;

    public List<PArgumentsStruct> _args = new List<PArgumentsStruct>();

    private PArgumentsSingleton() { }

    public static PArgumentsSingleton Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PArgumentsSingleton();
            }
            return instance;
        }
    }

    /// <summary>
    /// Each token equal to a valid flag records that flag with the next token as its value, or
    /// empty when it is last. The value is not consumed, so --in --out records --in with value
    /// --out plus an --out entry. Unknown tokens are ignored; a second call appends.
    /// </summary>
    public void load(List<string> validTypes, List<string> inCmds)
    {
        List<string> _incmds = new List<string>(inCmds);

        // analiza wpisanych parametrow w wywolania
        for (int z = 0; z < _incmds.Count; z++)
        {
            for (int i = 0; i < validTypes.Count; i++)
            {
                // sprawdz czy przechwycona naswza to nasza wlasna
                if (_incmds[z] == validTypes[i])
                {
                    // wlasna komenda, szukaj dla niej opscji
                    PArgumentsStruct tmp;
                    tmp.cmd = validTypes[i];

                    if (z + 1 < _incmds.Count)
                    {
                        tmp.arg = _incmds[z + 1];
                    }
                    else
                    {
                        tmp.arg = "";
                    }
                    _args.Add(tmp);
                }

            }
        }
    }

    public bool isArg(string name)
    {
        for (int i = 0; i < _args.Count; i++)
        {
            if (_args[i].cmd == name)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// First match wins: for --in a --in b this returns a, while args returns both.
    /// </summary>
    public string arg(string type)
    {
        for (int i = 0; i < _args.Count; i++)
        {
            if (_args[i].cmd == type)
            {
                return _args[i].arg;
            }
        }
        return "";
    }

    public List<string> args(string type)
    {
        List<string> _out = new List<string>();

        for (int i = 0; i < _args.Count; i++)
        {
            if (_args[i].cmd == type)
            {
                _out.Add(_args[i].arg);
            }
        }
        return _out;
    }
}
