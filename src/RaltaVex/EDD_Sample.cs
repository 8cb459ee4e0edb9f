/*
 * Demonstrates the high score service in a scene: it initializes the service with the key text,
 * loads the table and draws one UI row per entry. Adding a record posts a random name and score,
 * prints the returned place, then reloads and redraws with that entry highlighted. The test
 * routine runs each service call in turn and then exercises Stop and TryAgain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;


namespace RaltaVex
{
    public class EDD_Sample : KTBehavior
    {
        [TextArea(7, 10)]
        public string _key;
        public GameObject _rowPrefab;

        EDD_HighScoreService _service;

        public IEnumerator Start()
        {
            _service = GameObject.Find("HighScoreService").GetComponent<EDD_HighScoreService>();
            _service.Init(_key);
            yield return _service.StartCoroutine(_service.GetTable());
            RedrawUI();
        }

        public void AddNewRecord()
        {
            print("Trying to add new record.");
            // Stopping by name before starting restarts the routine instead of running two copies;
            // this works only because it is also started by that string name.
            StopCoroutine("AddRecordToSampleRoutine");
            StartCoroutine("AddRecordToSampleRoutine");
        }

        public void DoTest()
        {
            StopCoroutine("TestRoutine");
            StartCoroutine("TestRoutine");
        }

        IEnumerator TestRoutine()
        {
            yield return _service.StartCoroutine(_service.GetTable());
            yield return _service.StartCoroutine(_service.CheckElegibility(100, "Simon"));
            yield return _service.StartCoroutine(_service.GetServerTime());
            yield return StartCoroutine("AddRecordToSampleRoutine");
            _service.StartCoroutine(_service.GetTable());
            _service.StartCoroutine(_service.GetTable());
            _service.StartCoroutine(_service.GetTable());
            // Stop runs right after three table fetches start, so whichever are still in flight
            // are aborted and their parameters returned for TryAgain to resend.
            List<EDD_Request_Params> unfinished = _service.Stop();
            yield return _service.StartCoroutine(_service.TryAgain(unfinished));
            RedrawUI();
        }

        IEnumerator AddRecordToSampleRoutine()
        {
            EDD_AddRecord_Body bodyObj = new EDD_AddRecord_Body();
            bodyObj.by_whom = StringUtils.RandomName();
            // Range with int arguments excludes the maximum, so scores fall between 0 and 999.
            bodyObj.score = (int)UnityEngine.Random.Range(0, 1000);
            bodyObj.when_happened = System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1)).TotalSeconds;
            bodyObj.locale = "?";

            yield return StartCoroutine(_service.AddRecordToTable(bodyObj));

            // The position is already 1-based after AddRecordToTable, e.g. 3 prints 3rd.
            string place = StringUtils.GetPlaceString(_service._positionAdded.position);
            print(bodyObj.by_whom + " was in: " + place + " place!");

            yield return _service.StartCoroutine(_service.GetTable());
            RedrawUI();
        }

        public void RedrawUI()
        {
            EDD_Table t = _service._latestTable;

            RectTransform row = GameObject.Find("RowContainer").GetComponent<RectTransform>();
            for(int i = row.childCount - 1; i >= 0; i-- )
            {
                Destroy(row.GetChild(i).gameObject);
            }

            float yOffset = 0;
            float eachRowSize = 50;

            for (int i = 0; i < t.values.Count; i++)
            {
                RectTransform newRow = Instantiate(_rowPrefab).GetComponent<RectTransform>();
                newRow.SetParent(row, false);
                newRow.transform.localPosition = Vector3.zero;

                UITableRow scriptForRow = newRow.GetComponent<UITableRow>();
                scriptForRow.Init(t.values[i]);

                // Each row is 50 units tall and placed below the previous one: row 0's top sits at
                // 0 and row 2's at -100, with the height set through sizeDelta.
                newRow.offsetMax = new Vector2(0, yOffset);
                newRow.offsetMin = new Vector2(0, newRow.offsetMin.y);
                newRow.sizeDelta = new Vector2(newRow.sizeDelta.x, 50);
                yOffset -= eachRowSize;

                // The 1-based position maps back to a 0-based row index, so position 1 highlights
                // the first row.
                if (i == _service._positionAdded.position-1)
                {
                    scriptForRow.Highlight();
                }
            }
        }
    }
}
