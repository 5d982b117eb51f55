#!/usr/bin/env python3
"""Stand-in for the weather service that SLVBForm reads (the forecast at
http://www.google.com/ig/api?weather=CITY and its icons at http://google.com/ig/images/...),
which can no longer be had.

It is an HTTP server on 127.0.0.1 that the program reaches as its proxy: start the program with
http_proxy=http://127.0.0.1:PORT and the URLs in the code stay as they are. The forecasts come
from a CSV file (forecast.csv beside this file, or the one given), one row a day, several cities
in one file; the icons are the blank placeholder images in icons/.
"""
import argparse
import csv
import os
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit
from xml.etree import ElementTree

HERE = os.path.dirname(os.path.abspath(__file__))
ICON_PATH = '/ig/images/weather/'
FIELDS = ('day_of_week', 'low', 'high', 'icon', 'condition')


def load_forecasts(path):
    """Rows of the CSV file by city, the key being the city's name as the query gives it."""
    forecasts = {}
    with open(path, newline='', encoding='utf-8') as data:
        for row in csv.DictReader(data):
            forecasts.setdefault(row['query'].lower(), []).append(row)
    return forecasts


def weather_reply(days):
    """The service's XML for one city's forecast, or its problem reply when there is none."""
    root = ElementTree.Element('xml_api_reply', version='1')
    weather = ElementTree.SubElement(root, 'weather')
    if not days:
        ElementTree.SubElement(weather, 'problem_cause', data='')
    else:
        information = ElementTree.SubElement(weather, 'forecast_information')
        ElementTree.SubElement(information, 'city', data=days[0]['city'])
        for day in days:
            conditions = ElementTree.SubElement(weather, 'forecast_conditions')
            for field in FIELDS:
                ElementTree.SubElement(conditions, field, data=day[field])
    return ElementTree.tostring(root, encoding='utf-8', xml_declaration=True)


class WeatherHandler(BaseHTTPRequestHandler):
    def do_GET(self):
        # Through a proxy the request line holds the absolute URI; its path is what counts.
        url = urlsplit(self.path)
        if url.path == '/ig/api':
            city = parse_qs(url.query).get('weather', [''])[0].lower()
            self.answer(200, 'text/xml; charset=utf-8', weather_reply(self.server.forecasts.get(city)))
            return
        icon = os.path.join(HERE, 'icons', os.path.basename(url.path))
        if url.path.startswith(ICON_PATH) and os.path.isfile(icon):
            with open(icon, 'rb') as image:
                self.answer(200, 'image/png', image.read())
        else:
            self.answer(404, 'text/plain', b'not found')

    def answer(self, status, content_type, body):
        self.send_response(status)
        self.send_header('Content-Type', content_type)
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)


def main():
    parser = argparse.ArgumentParser(description=__doc__.split('\n\n')[0])
    parser.add_argument('forecast', nargs='?', default=os.path.join(HERE, 'forecast.csv'))
    parser.add_argument('--port', type=int, default=8642)
    arguments = parser.parse_args()
    server = ThreadingHTTPServer(('127.0.0.1', arguments.port), WeatherHandler)
    server.forecasts = load_forecasts(arguments.forecast)
    server.serve_forever()


if __name__ == '__main__':
    main()
