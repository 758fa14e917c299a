using UnityEngine;

// Classe para agrupar os tiles
public class Group<Obj>
{
    public Group(int size)
    {
        _objs = new Obj[size];
    }

    private Obj[] _objs;
    public Obj[] objs
    {
        get
        {
            return _objs;
        }
    }
}
