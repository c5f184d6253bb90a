/// <summary>
/// Holds one loader step: a task kind, a duration and a random value, set by the constructor or
/// read from LoaderTaskData. LoadData passes MoveControlUp to GetEnum as the default for the task
/// name, and GetSaveData writes the task as its enum name with version 0.
/// </summary>
public class TLoaderTask
{
    public ELoaderTask  m_eTask;
    public float        m_fDuration;
    public float        m_fRandom;    

    public TLoaderTask(ELoaderTask eTask, float fDuration = 0f, float fRandom = 0f)
    {
        m_eTask = eTask;
        m_fDuration = fDuration;
        m_fRandom = fRandom;
    }

    public void LoadData(LoaderTaskData loaderTaskData)
    {
        m_eTask = TSaveLoadManager.GetEnum(loaderTaskData.task, ELoaderTask.MoveControlUp);
        m_fDuration = loaderTaskData.duration;
        m_fRandom = loaderTaskData.random;
    }

    public LoaderTaskData GetSaveData()
    {
        return new LoaderTaskData()
        {
            version = 0,

            task = m_eTask.ToString(),
            duration = m_fDuration,
            random = m_fRandom
        };
    }

}
