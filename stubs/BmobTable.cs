// Stand-in for the Bmob cloud table that HelloBmob talks to, a game server: not Bmob. It keeps the
// rows in memory, one an object id, stores a copy of what is uploaded and answers a query through a
// callback with copies of every row.
using System;
using System.Collections.Generic;
using System.Linq;

public static class BmobTable
{
    private static readonly Dictionary<string, string> rows = new Dictionary<string, string>();

    public static void Save(string objectId, string json)
    {
        rows[objectId] = json;
    }

    public static void FindAll(Action<List<string>> answer)
    {
        answer(rows.Values.ToList());
    }

    public static void Clear()
    {
        rows.Clear();
    }
}
