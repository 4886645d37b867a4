/*
 * Contract for a content module: it is initialized with an id and title, fed project, user-defined
 * and design data as raw bytes, run on a WPF Canvas, and told about broadcasts, aborts, halts and
 * configuration state.
 */
using System;
using System.Windows.Controls;

namespace dalnetix
{
    public interface IQuadContent
    {
        int _id { get; set; }

        string _title { get; set; }

        void init(int _id, String _title);

        void onProjectData(byte[] _data);

        void onUserDefData(byte[] _data);

        void onDesignData(byte[] _data);

        void run(Canvas _display);

        void show(int _pos);

        void clear();

        void onBroadcast(string _key, string _value);

        void onAbortAction();

        void onHaltPlugin();

        void onSetConfigState(bool _state);
    }
}
