/*
 * Keeps one persistent RankingManager that owns the active RankingBase component. Instance creates
 * the GameObject on first use, and Awake registers it, keeps it across scene loads and builds the
 * ranking component chosen by GameConfig.EnablePriroNorRanking.
 */
using UnityEngine;

public class RankingManager : MonoBehaviour {
    private RankingBase _ranking;
    
    public RankingManager()
    {
    }

    static RankingManager _instance = null;
	
	void Awake()
	{
		// A later manager destroys its own GameObject, leaving the first as the only instance.
		if (_instance != null)
		{
			Destroy(gameObject);
			return;
		}

        _instance = this;

        DontDestroyOnLoad(this);
        _ranking = createRanking();
    }


    public static RankingManager Instance
    {
        get
        {
            // AddComponent runs Awake immediately, which sets _instance before it is returned.
            if (_instance == null)
            {
                GameObject go = new GameObject("RankingManager");
                go.AddComponent<RankingManager>();
            }
            return _instance;
        }
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    RankingBase createRanking()
    {
        if (GameConfig.EnablePriroNorRanking)
        {
            return attachComponentTo<PriroNorRanking>(gameObject) as RankingBase;
        }
        // GetComponent also matches subclasses, so an existing PriroNorRanking is reused here; init
        // runs only on components this method adds.
        return attachComponentTo<RankingBase>(gameObject) as RankingBase;
    }

    public RankingBase Ranking
    {
        get
        {
            // Unity's null check is also true for a destroyed component, so a removed ranking is
            // rebuilt on next access.
            if (_ranking == null)
            {
                _ranking = createRanking();
            }

            return _ranking;
        }
    }

    /// <summary>
    /// Returns an existing T without calling init; otherwise it adds one and calls init if it is a
    /// RankingBase. A null GameObject gives null.
    /// </summary>
    public Component attachComponentTo<T>(GameObject gameObject) where T : Component
    {
        if (gameObject != null)
        {
            Component component = gameObject.GetComponent<T>();
            if (component != null)
            {
                return component;
            }

            component = gameObject.AddComponent<T>();
            if (component is RankingBase)
            {
                ((RankingBase) component).init();
            }

            return component;
        }
        return null;
    }
}
