/*
 * Bundles the sequence lists for port 1 and port 2 into one serializable object.
 */
using System.Collections.ObjectModel;

namespace PowerApp.SequencerModules
{
    [System.Serializable]

    public class SaveSequencerClass
    {
        public ObservableCollection<SequenceObject> FullSequenceListPort1;
        public ObservableCollection<SequenceObject> FullSequenceListPort2;
    }
}
