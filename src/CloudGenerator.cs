/*
 * Turns a tap on the cloud into falling water: Update tracks a press and release on the cloud's
 * own collider and passes a completed click to ClickSpawn. In AMOUNT mode one click runs a
 * coroutine that drops one water body per spawn point per tick until waterAmount is reached,
 * shrinking the cloud mask as it goes, then blocks further clicks. In ONOFF mode each click
 * toggles a looping coroutine instead. Every water and gas body gets its z forced to posZ and a
 * sideways push whose direction alternates through shared toggle fields. Gas is emitted once per
 * physics step while generateGas is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class CloudGenerator : MonoBehaviour
{
    [SerializeField]
    private Water waterPrefab;
    [SerializeField]
    private GameObject gasPrefab;
    [SerializeField]
    private Transform waterParent;
    [SerializeField]
    private Transform gasParent;
    [SerializeField]
    private Transform gasPos;
    [SerializeField]
    private Animator cloudEmoteAnim;
    [SerializeField]
    private Animator arrowAnim;

    [Header("Mask Cloud")]
    [SerializeField]
    private Transform maskTrf;
    [SerializeField]
    private MaskPosAnim maskPosAnim;

    [Header("Settings")]
    [SerializeField]
    private List<Transform> _posList;
    [SerializeField]
    private float _secPerWaterSpawn = 0.1f;
    [SerializeField]
    private float distortedPos = 0.1f;
    /// <summary>
    /// Flipped by every InstantiateWater call, so consecutive water bodies are pushed in
    /// alternating directions.
    /// </summary>
    private bool addForceWaterLeft = false;
    /// <summary>
    /// World z given to every spawned water and gas body, whatever the z of the spawn transform.
    /// </summary>
    private float posZ = -1f;
    /// <summary>
    /// Total number of bodies dropped per AMOUNT click; SetCloud replaces it.
    /// </summary>
    private int waterAmount = 1500;
    /// <summary>
    /// Cleared after the first AMOUNT click so the cloud empties only once; ONOFF mode never clears
    /// it.
    /// </summary>
    private bool _canSpawn = true;
    [SerializeField]
    private bool rigidWaterHit = true;

    public TypeGenerator typeGenerator = TypeGenerator.ONOFF;


    /// <summary>
    /// Endpoints the mask is lerped between: the full values apply at progress 0 and the empty
    /// values at progress 1.
    /// </summary>
    [System.Serializable]
    public class MaskPosAnim
    {
        public Vector3 fullPos;
        public Vector3 emptyPos;
        public Vector3 fullScale;
        public Vector3 emptyScale;

    }
    public enum TypeGenerator
    {
        ONOFF, AMOUNT,
    }

    private void Awake()
    {
        // Moves the cloud to z = -5 and keeps its x and y.
        var pos = transform.position;
        pos.z = -5;
        transform.position = pos;
    }

    /// <summary>
    /// Sets the mode and the amount that the next ClickSpawn uses; the amount matters only in
    /// AMOUNT mode.
    /// </summary>
    public void SetCloud(TypeGenerator typeCloud,int amoutWater)
    {
        typeGenerator = typeCloud;
        waterAmount = amoutWater;
    }

    private void SpawnWater(int amount)
    {
        StartCoroutine(SpawnWaterCoroutine(amount));
    }

    public void ClickSpawn()
    {
        if (_canSpawn)
        {
            switch (typeGenerator)
            {
                // Each click flips generateWater. When the flag becomes false, the running loop
                // exits at its next check and the coroutine started here ends at once.
                case TypeGenerator.ONOFF:
                    AudioManager.Instance.PlaySFX(SFXType.CLOUD);
                    GameManager.Instance.SetGameStatus(GameManager.Status.AFTER_RAIN);
                    generateWater = !generateWater;
                    StartCoroutine(SpawnWaterCoroutine());
                    break;

                case TypeGenerator.AMOUNT:
                    SpawnWater(waterAmount);
                    AudioManager.Instance.PlaySFX(SFXType.CLOUD);
                    _canSpawn = false;
                    GameManager.Instance.SetGameStatus(GameManager.Status.AFTER_RAIN);
                    // hintsUI is looked up only outside the tutorial scene, hence the
                    // null-conditional.
                    GameManager.Instance.hintsUI?.EnableHintButton(false);
                    GameManager.Instance.skillPanel?.ShowPanel(false);
                    arrowAnim.gameObject.SetActive(false);
                    break;
            }
        }
    }

    /// <summary>
    /// Each tick walks the spawn points in list order and spawns one body at each until n reaches
    /// amount, so the last tick may use only some of the points. Example: amount 10 with 4 points
    /// spawns 4, 4 and then 2, moving the mask to progress 0.4, 0.8 and 1.0. With amount 0 nothing
    /// spawns, the mask is untouched and the empty trigger fires at once.
    /// </summary>
    private IEnumerator SpawnWaterCoroutine(int amount)
    {
        int n = 0;
        while (n < amount)
        {
            _posList.ForEach(t =>
            {
                if (n < amount)
                {
                    InstantiateWater(t.position);
                    n++;
                }
            });

            UpdateCloudMask(n, amount);
            yield return new WaitForSeconds(_secPerWaterSpawn);
        }
        cloudEmoteAnim.SetTrigger("empty");
        yield return null;
    }

    public bool generateWater;
    public bool generateGas;
    /// <summary>
    /// Spawns one body at every spawn point each tick for as long as generateWater stays true; the
    /// flag is checked only between ticks.
    /// </summary>
    private IEnumerator SpawnWaterCoroutine()
    {
        while (generateWater)
        {
            _posList.ForEach(t =>
            {
                InstantiateWater(t.position);
            });
            yield return new WaitForSeconds(_secPerWaterSpawn);
        }
        yield return null;
    }

    public void HideWaterAndGasParent()
    {
        waterParent.gameObject.SetActive(false);
        gasParent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Example: current 375 of max 1500 gives progress 0.25, a quarter of the way from the full
    /// pose to the empty pose. Its caller runs only while amount exceeds n, so max is above zero
    /// here.
    /// </summary>
    private void UpdateCloudMask(int current, int max)
    {
        float progress = (float)current / max;

        maskTrf.localPosition = Vector3.Lerp(maskPosAnim.fullPos, maskPosAnim.emptyPos, progress);
        maskTrf.localScale = Vector3.Lerp(maskPosAnim.fullScale, maskPosAnim.emptyScale, progress);
    }

    /// <summary>
    /// Parents the body under waterParent without keeping its world position, then sets the world
    /// position, so the parent's transform does not shift the spawn point. The name carries three
    /// characters of a new GUID as a short tag, which need not be unique.
    /// </summary>
    public void InstantiateWater(Vector3 pos,bool affectWithItems = true)
    {
        var water = Instantiate(waterPrefab);
        water.name = "Water:" + Guid.NewGuid().ToString().Substring(0, 3);
        water.SetRigidHit(rigidWaterHit);
        water.transform.SetParent(waterParent, false);
        pos.z = posZ;
        water.transform.position = pos;
        addForceWaterLeft = !addForceWaterLeft;
        water.rgbd2D.AddForce(addForceWaterLeft ? Vector2.left : Vector2.right);
        water.SetAffectWithItems(affectWithItems);
    }


    /// <summary>
    /// Places the body the same way as InstantiateWater, but with a push 1000 times smaller and its
    /// own alternating toggle.
    /// </summary>
    public void InstantiateGas(Vector3 pos)
    {
        var gas = Instantiate(gasPrefab);
        gas.transform.SetParent(gasParent, false);
        pos.z = posZ;
        gas.transform.position = pos;
        addForceGasLeft = !addForceGasLeft;
        gas.GetComponent<Rigidbody2D>().AddForce(addForceGasLeft ? Vector2.left * 0.001f : Vector2.right* 0.001f);
    }

    private Vector3 AddDistortedPos(Vector3 pos)
    {
        pos.x += addForceWaterLeft ? -distortedPos : distortedPos;
        return pos;
    }

    bool addForceGasLeft = false;
    /// <summary>
    /// Runs once per physics step, so the gas output rate follows the fixed timestep rather than
    /// the frame rate.
    /// </summary>
    void FixedUpdate()
    {
        if (generateGas)
        {
            InstantiateGas(gasPos.position);
        }
    }

    /// <summary>
    /// Casts a ray from the main camera through the cursor and returns true only when the first 2D
    /// hit belongs to this object.
    /// </summary>
    private bool IsClickMe()
    {
        RaycastHit2D hit = Physics2D.GetRayIntersection(Camera.main.ScreenPointToRay(Input.mousePosition), Mathf.Infinity);

        if (hit && hit.transform.gameObject == gameObject)
            return true;
        else
            return false;
    }

    bool willSpawn;
    /// <summary>
    /// A click counts only if the press starts on the cloud outside any UI and the release also
    /// lands on the cloud. Releasing elsewhere cancels it and sets generate to false. The UI check
    /// applies only to the press.
    /// </summary>
    private void Update()
    {      
        if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject() && IsClickMe())
        {
            willSpawn = true;
            cloudEmoteAnim.SetBool("ontouch", true);
        }

        if(Input.GetMouseButtonUp(0))
        {           
            if(willSpawn)
            {
                bool isClick = IsClickMe();
                if (isClick)
                    ClickSpawn();

                cloudEmoteAnim.SetBool("ontouch", false);
                cloudEmoteAnim.SetBool("generate", isClick);
            }

            willSpawn = false;
        }
    }
}
