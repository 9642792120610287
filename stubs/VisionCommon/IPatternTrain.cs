// Stand-in for the framework's trainable pattern interface (MilPattern).
namespace MilPattern
{
    public interface IPatternTrain
    {
        bool IsTrained();
        /// <summary>A copy of the train parameters, of the type the pattern trains with.</summary>
        object GetTrainParam();
        int Train(object trainParam);
    }
}
