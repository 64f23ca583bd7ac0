using UnityEngine;

/// <summary>
/// class สำหรับการเลือก object อะไรบ้างที่จะ active ใน 16-9 หรือ 4-3
/// </summary>
public class ObjectActiveAspectRatio : MonoBehaviour
{
    [SerializeField] private GameObject obj16_9;
    [SerializeField] private GameObject obj4_3;

    void Awake()
    {
        // A ratio above 1.5 counts as 16:9; 4:3 is about 1.33.
        bool is16_9 = Camera.main.aspect > 1.5f;

        obj16_9.SetActive(is16_9);
        obj4_3.SetActive(!is16_9);
    }
}
